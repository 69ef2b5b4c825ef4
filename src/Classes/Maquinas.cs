/*
 * Shapes for the machine screens: the machine list item, one machine's readings with its weather
 * station, the job summaries in their two response forms, the path points, and the small request
 * and date-range types. All of them are plain auto-properties, and each list wrapper's data is
 * null until set. The same field is typed differently between classes: Id_Maquina is a string in
 * TopperData and MaquinaRequest but an int in Maquina, and Status is a string in TopperData but an
 * int in Maquina. A DateTime field left unset holds DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace App_Telemetria.Classes
{
    //item da lista de máquinas (TopperPage)
    public class TopperData
    {
        public string Id_Hardware { get; set; }
        public string Id_Maquina { get; set; }
        public string Dono { get; set; }
        public string Versao_5500 { get; set; }
        public string Apelido { get; set; }
        public DateTime Data_Expiracao { get; set; }
        public string Status { get; set; }
        public DateTime Ultima_Atualizacao { get; set; }
        public string Fuso_Horario { get; set; }
        public int Atuador { get; set; }
        public string Modelo_Maquina { get; set; }
        /// <summary>
        /// CorDeFundo and Texto_Status are strings carried with each item; nothing in this class
        /// derives them from Status.
        /// </summary>
        public string CorDeFundo { get; set; }
        public string Texto_Status { get; set; }
    }

    //resposta do /v4/getTopper
    public class Topperv2
    {
        public List<TopperData> data { get; set; }
    }

    //dados da máquina (/v4/machineTopper)
    public class Maquina
    {
        public int Id_Maquina { get; set; }
        public string Apelido { get; set; }
        public string Localizacao { get; set; }
        public DateTime Ultima_Atualizacao { get; set; }
        //fuso horário em horas (Convert.ToDouble na página)
        public double Fuso_Horario { get; set; }
        public string MachineGeneration { get; set; }
        public int Status { get; set; }
        public string Consumo_Combustivel { get; set; }
        public string Spray_Pressure { get; set; }
        public string Temperatura_Motor { get; set; }
        public string Hydr_Oil_Temp { get; set; }
        public string Horas_Maquina { get; set; }
        public string Velocidade_Media { get; set; }
        public string Rendimento_Trabalho { get; set; }
        public string Hora_Total { get; set; }
        public string Transpasse { get; set; }
        public string Taxa_Prod_tnq1 { get; set; }
        public string Taxa_Prod_tnq2 { get; set; }
        public string Tempo_Parada { get; set; }
        //leitura da estação meteorológica da máquina
        public WeatherSensor WeatherSensor { get; set; }
    }

    //estação meteorológica: vento km/h, temperatura °C, umidade %
    public class WeatherSensor
    {
        public double WindSpeed { get; set; }
        public double Temperature { get; set; }
        public double Humidity { get; set; }
    }

    //resposta do /v4/machineTopper
    public class MachineObject
    {
        public List<Maquina> data { get; set; }
    }

    public class MaquinaRequest
    {
        /// <summary>
        /// Lower-case names, unlike the Id_ fields of the other classes; both ids are strings here.
        /// </summary>
        public string id_hardware { get; set; }
        public string id_maquina { get; set; }
    }

    /// <summary>
    /// SearchDate and JobDates hold the same two DateTime values under different names; neither
    /// checks that the start comes before the end.
    /// </summary>
    public class SearchDate
    {
        public DateTime Dt_inicio { get; set; }
        public DateTime Dt_fim { get; set; }
    }

    public class JobDates
    {
        public DateTime DateBegin { get; set; }
        public DateTime DateEnd { get; set; }
    }

    //resposta do /v1/getJobInfos (firmware anterior a 4.9)
    public class JobInfos
    {
        public List<JobInfosData> data { get; set; }
    }

    public class JobInfosData
    {
        /// <summary>
        /// versao_json is the only int; tank names, rates and times are strings, so they stay text
        /// until a caller parses them.
        /// </summary>
        public int versao_json { get; set; }
        public string tanque1 { get; set; }
        public string taxa_alvo_tnk1 { get; set; }
        public string taxa_aplicada_tnk1 { get; set; }
        public string tanque2 { get; set; }
        public string taxa_alvo_tnk2 { get; set; }
        public string taxa_aplicada_tnk2 { get; set; }
        public string tempo_total_trabalho { get; set; }
        public string tempo_trabalhando { get; set; }
        public string tipo_aplicacao { get; set; }
        public string produto_tnk1 { get; set; }
        public string produto_tnk2 { get; set; }
    }

    //resposta do /v1/getJobInformation (firmware 4.9 ou maior)
    public class JobInformation
    {
        public List<JobInformationData> data { get; set; }
    }

    public class JobInformationData
    {
        /// <summary>
        /// Compared with JobInfosData, this form has a unit string per tank and no versao_json or
        /// target-rate fields, only the applied rates.
        /// </summary>
        public string units { get; set; }
        public string units_tnk2 { get; set; }
        public string produto_tnk1 { get; set; }
        public string produto_tnk2 { get; set; }
        public string taxa_aplicada_tnk1 { get; set; }
        public string taxa_aplicada_tnk2 { get; set; }
        public string tempo_total_trabalho { get; set; }
        public string tempo_trabalhando { get; set; }
        public string tipo_aplicacao { get; set; }
    }

    //ponto do caminho da máquina (/v1/path)
    public class Caminhos
    {
        /// <summary>
        /// Every point value, coordinates included, is a string, so drawing or summing the path
        /// needs a numeric parse first.
        /// </summary>
        public string Hora { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Status_maquina { get; set; }
        public string Velocidade { get; set; }
        public string Consumo_combustivel { get; set; }
        public string Temperatura_motor { get; set; }
        public string Horimetro { get; set; }
    }

    public class CaminhoMaquina
    {
        public List<Caminhos> data { get; set; }
    }
}
