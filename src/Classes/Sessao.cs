using System.Collections.Generic;
using SQLite;

namespace App_Telemetria.Classes
{
    //tokens de acesso à API (cabeçalhos de toda chamada)
    public class APIAccess
    {
        /// <summary>
        /// The three tokens are sent on every call as headers x-access-token, refresh_Token and
        /// x-access-token-client.
        /// </summary>
        public string X_access_token { get; set; }
        public string refresh_Token { get; set; }
        public string x_access_token_client { get; set; }
    }

    //usuário logado (guardado no SQLite quando "lembrar-me")
    public class User
    {
        /// <summary>
        /// Key of the saved user. Inserir empties the table first, so the same id never collides.
        /// </summary>
        [PrimaryKey]
        public int Id_Usuario { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// A normal column, written to the SQLite file like the rest. Only Secret goes to secure
        /// storage.
        /// </summary>
        public string Senha { get; set; }
        public string Nome { get; set; }
        public string Apelido { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
        public string Tipo { get; set; }
        public string Ativo { get; set; }
        public string Criador { get; set; }
        /// <summary>
        /// Stored as text like every other field here, including dates and numbers.
        /// </summary>
        public string Salt { get; set; }
        public string Senha_Temp { get; set; }
        public string Data_Val_Senha_Temp { get; set; }
        public string Idioma { get; set; }
        public string Unid_Medida { get; set; }
        public string Kg_por_saca { get; set; }
        public string Temperatura { get; set; }
        public string Aceito { get; set; }
        public string Data_Hora_Aceite { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
        public string Cep { get; set; }
        public string Rua { get; set; }
        public string Bairro { get; set; }
        public string Pais { get; set; }
        //senha digitada no login, para pedir os tokens da API (fora da tabela: o DataAccess a guarda no armazenamento seguro)
        [Ignore]
        public string Secret { get; set; }
    }

    public class LoginRequest
    {
        public string user_name { get; set; }
        public string password { get; set; }
    }

    //token do dispositivo (OneSignal) e configuração de notificações
    public class Token
    {
        /// <summary>
        /// Ids and flags are all strings, so any comparison with them is a text comparison.
        /// </summary>
        public string IdUser { get; set; }
        public string TokenUser { get; set; }
        public string Telemetria_Id { get; set; }
        public string Os { get; set; }
        public string Notificacoes_Ativa { get; set; }
        public string Eventos_Ativo { get; set; }
    }

    public class TokenRequest
    {
        public string id { get; set; }
        public string token { get; set; }
        public string os { get; set; }
    }

    //enviado no PUT /v2/putUserConfig/ (os mesmos campos do Token)
    public class UserConfig : Token
    {
    }

    //resposta do /v2/getUserConfig
    public class DeviceSettings
    {
        /// <summary>
        /// Null when the response has no data key, so callers must check it before indexing.
        /// </summary>
        public List<DeviceConfig> data { get; set; }
    }

    public class DeviceConfig
    {
        public string Notificacoes_Ativa { get; set; }
        public string Eventos_Ativo { get; set; }
    }
}
