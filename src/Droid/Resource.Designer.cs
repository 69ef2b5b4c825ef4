#pragma warning disable 1591

namespace App_Telemetria.Droid {
	
	
	/// <summary>
	///  Conta com todos recursos com referências (Id).
	///   Não edite isso diretamente!
	/// </summary>
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
