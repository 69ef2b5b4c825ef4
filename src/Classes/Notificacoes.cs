/*
 * Shapes for machine notifications: the per-device notification settings and their wrapper, the
 * notification history and its wrapper, the daily summary per machine, the tip of the day, and the
 * request types that go with them. They are only auto-properties, so each wrapper's data stays
 * null until assigned. Settings and history keep every value as a string, while the summary keeps
 * its counts and Id_Maquina as ints.
 */
using System.Collections.Generic;

namespace App_Telemetria.Classes
{
    //parâmetros de notificação da máquina para este dispositivo (Notificacoes)
    public class DeviceMachineNotification
    {
        public int Id_Notificacao_App { get; set; }
        public string Id_Hardware { get; set; }
        public string Id_Maquina { get; set; }
        public string Id_Dispositivo { get; set; }
        public string Resumo_Diario { get; set; }
        public string Hora_Resumo { get; set; }
        public string Utc { get; set; }
        /// <summary>
        /// Each SN_ field is followed by its own Min and Max pair; all three are strings, so a
        /// range check on them means parsing both bounds first.
        /// </summary>
        public string SN_Velocidade { get; set; }
        public string Velocidade_Min { get; set; }
        public string Velocidade_Max { get; set; }
        public string SN_Temperatura { get; set; }
        public string Temperatura_Min { get; set; }
        public string Temperatura_Max { get; set; }
        public string SN_OleoHidraulico { get; set; }
        public string Oleo_Hid_Min { get; set; }
        public string Oleo_Hid_Max { get; set; }
        public string SN_Pressao_Pulverizacao { get; set; }
        public string Pressao_Pulv_Min { get; set; }
        public string Pressao_Pulv_Max { get; set; }
        public string SN_Transpasse { get; set; }
        public string Transpasse_Min { get; set; }
        public string Transpasse_Max { get; set; }
        /// <summary>
        /// From Horas_Maquina down, each setting is a single string with no Min or Max.
        /// </summary>
        public string Horas_Maquina { get; set; }
        public string Conectou_Telemetria { get; set; }
        public string Motivo_Parada { get; set; }
        public string Eficiencia_Maquina { get; set; }
        public string Cerca_virtual { get; set; }
        public string Variacao_Taxa { get; set; }
        public string Licensa_Telemetria { get; set; }
    }

    //resposta do /v2/getMachineStatusNotifications
    public class MachineNotification
    {
        public List<DeviceMachineNotification> data { get; set; }
    }

    /// <summary>
    /// NotificationMachineRequest and NotificationHistMachineRequest carry the same three string
    /// properties but are distinct types, so one cannot be passed where the other is expected.
    /// </summary>
    public class NotificationMachineRequest
    {
        public string Id_Maquina { get; set; }
        public string Id_Hardware { get; set; }
        public string Id_Dispositivo { get; set; }
    }

    //notificação do histórico (HistNotificacoes)
    public class NotificationData
    {
        /// <summary>
        /// The history entry repeats the setting fields with shorter bound names (Temp_Min,
        /// Vel_Max, Transp_Min) beside the measured value, and adds Id_Usuario, Criacao and
        /// SN_Verificado, all as strings.
        /// </summary>
        public string Id_Notificacao { get; set; }
        public string Id_Hardware { get; set; }
        public string Id_Maquina { get; set; }
        public string Id_Usuario { get; set; }
        public string Id_Dispositivo { get; set; }
        public string Resumo_Diario { get; set; }
        public string Hora_Resumo { get; set; }
        public string Temperatura { get; set; }
        public string Temp_Min { get; set; }
        public string Temp_Max { get; set; }
        public string Velocidade { get; set; }
        public string Vel_Min { get; set; }
        public string Vel_Max { get; set; }
        public string Transpasse { get; set; }
        public string Transp_Min { get; set; }
        public string Transp_Max { get; set; }
        public string Oleo_Hidraulico { get; set; }
        public string Oleo_Hid_Min { get; set; }
        public string Oleo_Hid_Max { get; set; }
        public string Pressao_Pulverizacao { get; set; }
        public string Pressao_Pulv_Min { get; set; }
        public string Pressao_Pulv_Max { get; set; }
        public string Horas_Maquina { get; set; }
        public string Conectou_Telemetria { get; set; }
        public string Criacao { get; set; }
        public string Motivo_Parada { get; set; }
        public string Eficiencia_Maquina { get; set; }
        public string Cerca_virtual { get; set; }
        public string Variacao_Taxa { get; set; }
        public string Licensa_Telemetria { get; set; }
        public string SN_Verificado { get; set; }
    }

    //resposta do /v4/getNotificationsHistory
    public class HistoryNotification
    {
        public List<NotificationData> data { get; set; }
    }

    public class NotificationHistMachineRequest
    {
        public string Id_Maquina { get; set; }
        public string Id_Hardware { get; set; }
        public string Id_Dispositivo { get; set; }
    }

    //resumo das notificações do dia por máquina (HomePage)
    public class NotificationsSummaryData
    {
        public string Id_Hardware { get; set; }
        /// <summary>
        /// Id_Maquina is an int here but a string in DeviceMachineNotification and
        /// NotificationData, so matching a summary row to those needs a conversion.
        /// </summary>
        public int Id_Maquina { get; set; }
        public string Apelido { get; set; }
        public string Dispositivo { get; set; }
        /// <summary>
        /// These per-kind values are ints that stay 0 when nothing assigns them, so a missing value
        /// and a real 0 look the same.
        /// </summary>
        public int Temperatura { get; set; }
        public int Oleo_Hidraulico { get; set; }
        public int Velocidade { get; set; }
        public int Transpasse { get; set; }
        public int Horas_Maquina { get; set; }
        public int NotificationId { get; set; }
    }

    //resposta do /v2/getDeviceNotificationsResume
    public class NotificationsSummary
    {
        public List<NotificationsSummaryData> data { get; set; }
    }

    //dica do dia
    public class Tip
    {
        public string Texto { get; set; }
    }

    //resposta do /v3/getDicas: data é um objeto só
    public class Tips
    {
        public Tip data { get; set; }
    }

    public class HomeRequest
    {
        /// <summary>
        /// Lower-case id and token, both strings; nothing here checks that either one is set.
        /// </summary>
        public string id { get; set; }
        public string token { get; set; }
    }
}
