using System;
using System.Collections.Generic;

namespace App_Telemetria.Classes
{
    //trabalho da lista (FiltroTrabalho)
    public class ListOfJobs
    {
        public string Nome_Trabalho { get; set; }
        public string Descricao { get; set; }
        public string Area_Feita { get; set; }
        public DateTime Criacao { get; set; }
    }

    //resposta do /v2/getJobsList
    public class JobsList
    {
        public List<ListOfJobs> data { get; set; }
    }

    //resposta do /v1/boundary: data[0].MsgData.Regions[j].Coordinates
    public class BoundaryData
    {
        public List<BoundaryItem> data { get; set; }
    }

    public class BoundaryItem
    {
        public BoundaryMsgData MsgData { get; set; }
    }

    public class BoundaryMsgData
    {
        public List<Region> Regions { get; set; }
    }

    //região da borda do talhão: pontos [longitude, latitude]
    public class Region
    {
        public List<List<double>> Coordinates { get; set; }
    }

    //resposta do /v1/polygons: data[].MsgData.HeaderInfos.{Polygons, Legend}
    public class JobPolygons
    {
        public List<JobPolygonsItem> data { get; set; }
    }

    public class JobPolygonsItem
    {
        public JobPolygonsMsgData MsgData { get; set; }
    }

    public class JobPolygonsMsgData
    {
        public JobPolygonsHeaderInfos HeaderInfos { get; set; }
    }

    public class JobPolygonsHeaderInfos
    {
        public List<JobPolygon> Polygons { get; set; }
        public List<double> Legend { get; set; }
    }

    //polígono do mapa: valor da camada e pontos [latitude, longitude]
    public class JobPolygon
    {
        public double Value { get; set; }
        public List<List<double>> Position { get; set; }
    }

    //amostra de conexão com a rede durante o trabalho
    public class Connection
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Percent { get; set; }
        public int Type { get; set; }
    }
}
