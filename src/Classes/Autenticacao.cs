using System.Collections.Generic;

namespace App_Telemetria.Classes
{
    //resposta do /v1/authenticate/ (TabbedPageMain)
    public class APIAuthentication
    {
        public List<APIAccess> data { get; set; }
    }
}
