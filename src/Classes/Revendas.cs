/*
 * Shapes for a customer's resellers: name, phone and e-mail strings, the list wrapper whose data
 * is null until set, and the request keyed by id_criador.
 */
using System.Collections.Generic;

namespace App_Telemetria.Classes
{
    //revenda do cliente (RevendaPage)
    public class ResaleData
    {
        public string Nome { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
    }

    //resposta do /v2/getRevendas
    public class Resales
    {
        public List<ResaleData> data { get; set; }
    }

    public class RevendaRequest
    {
        public string id_criador { get; set; }
    }
}
