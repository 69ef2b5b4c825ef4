using System;
using System.Collections.Generic;

namespace App_Telemetria.Classes
{
    //resposta do /v1/getJobDetails (TrabalhoCompleto)
    public class JobDetails
    {
        public List<JobDetailsData> data { get; set; }
    }

    //detalhes de um trabalho: dados para abrir os mapas
    public class JobDetailsData
    {
        public string Nome_Trabalho { get; set; }
        public string Talhao { get; set; }
        public string Area_Feita { get; set; }
        public DateTime Criacao { get; set; }
        public int Qtde_Tanque { get; set; }
        //chave da borda do talhão usada no /v1/boundary
        public string Field_Start_Time { get; set; }
        public List<Connection> Connections { get; set; }
    }
}
