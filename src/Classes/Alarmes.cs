/*
 * Shapes for the spray-machine alarms: the per-device alarm settings and their response wrapper,
 * the alarm history entries and their wrapper, and the request that asks for that history. Every
 * class holds only auto-properties with no logic or checks, so a list property stays null until
 * something assigns it. Identifiers are not typed alike across classes: Id_Maquina is an int in
 * ParamsAlarms but a string in AlertsHistoryRequest, so code moving a value from one to the other
 * has to convert it.
 */
using System.Collections.Generic;

namespace App_Telemetria.Classes
{
    //parâmetros dos alarmes do pulverizador (AlarmesPulverizacao)
    public class ParamsAlarms
    {
        public int Id_Alerta_App { get; set; }
        public string Id_Hardware { get; set; }
        public int Id_Maquina { get; set; }
        public string Id_Dispositivo { get; set; }
        /// <summary>
        /// Each alarm setting from here down is a string, not a bool or a number, so any test on
        /// one of them is a string comparison unless the caller parses it first.
        /// </summary>
        public string Temp_motor { get; set; }
        public string Oleo_hidraulico { get; set; }
        public string Taxa_alta { get; set; }
        public string Taxa_baixa { get; set; }
        public string Fluxo_baixo { get; set; }
        public string Fluxo_alto { get; set; }
        public string Fluxometro_2_sem_leitura { get; set; }
        public string Fluxometro_entrada { get; set; }
        public string Nivel_oleo { get; set; }
        public string Nivel_agua_motor { get; set; }
        public string Presenca_agua_diesel { get; set; }
        public string Pressao_oleo_motor { get; set; }
        public string Filtro_retorno_bomba { get; set; }
        public string Filtro_pressao_bomba { get; set; }
        public string Filtro_ar_saturado { get; set; }
        public string Filtro_velocidade_alta { get; set; }
        public string Alarmes_criticos { get; set; }
        public string Alarmes_adv_graves { get; set; }
    }

    //resposta do /v1/getAlertsParams
    public class AlertsParams
    {
        public List<ParamsAlarms> data { get; set; }
    }

    //alarme do histórico (HistAlarmesPulv)
    public class AlertsData
    {
        public string Id_Alarme { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public string GroupAlarm { get; set; }
        public string SubGroup { get; set; }
        public string StartTime { get; set; }
        public string Criacao { get; set; }
        public string Duration { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string MachineType { get; set; }
        public string Id_Hardware { get; set; }
        public string Value { get; set; }
        public string Status { get; set; }
    }

    //resposta do /v2/getAlertsHistory
    public class AlertsHistory
    {
        public List<AlertsData> data { get; set; }
    }

    public class AlertsHistoryRequest
    {
        public string Id_Maquina { get; set; }
        public string Id_Hardware { get; set; }
        /// <summary>
        /// Date is a plain string, so its format is whatever the caller writes into it; nothing
        /// here checks it.
        /// </summary>
        public string Date { get; set; }
    }
}
