/*
 * Puts the Android billing plugin singleton, when the engine has one, behind a scene node. The
 * constructor looks the singleton up once. _Ready then connects each of its nine signals to a
 * private handler that re-emits the matching C# signal, so listeners connect to this node instead
 * of the plugin. Public calls are passed to the plugin by method name through Call. queryPurchases
 * and purchase hand back a dictionary that is wrapped in a result object, while the other calls
 * return nothing here.
 */
using Godot;
using GodotArray = Godot.Collections.Array;
using GodotArrayDictionary = Godot.Collections.Dictionary;

namespace lanraro.scripts.googleplaybilling
{
	/// <summary>
	/// Wraps the Android plugin singleton "GodotGooglePlayBilling" and forwards its signals under C#
	/// names, with the arguments the store's handlers take.
	/// </summary>
	public class GooglePlayBilling : Node
	{
		[Signal] public delegate void Connected();
		[Signal] public delegate void Disconnected();
		[Signal] public delegate void ConnectError();
		[Signal] public delegate void PurchasesUpdated(GodotArray purchases);
		[Signal] public delegate void PurchaseError(int code, string message);
		[Signal] public delegate void SkuDetailsQueryCompleted(GodotArray skuDetails);
		[Signal] public delegate void SkuDetailsQueryError(int code, string message);
		[Signal] public delegate void PurchaseAcknowledged(string purchaseToken);
		[Signal] public delegate void PurchaseAcknowledgementError(int code, string message);

		private readonly Object _plugin;

		public GooglePlayBilling()
		{
			// Looked up in the constructor, before _Ready; without the singleton _plugin stays
			// null and IsAvailable is false.
			if (Engine.HasSingleton("GodotGooglePlayBilling")) _plugin = Engine.GetSingleton("GodotGooglePlayBilling");
		}

		public bool IsAvailable => _plugin != null;

		public override void _Ready()
		{
			// With no plugin nothing is connected, so this node never emits any of its signals.
			if (_plugin == null) return;
			_plugin.Connect("connected", this, nameof(OnConnected));
			_plugin.Connect("disconnected", this, nameof(OnDisconnected));
			_plugin.Connect("connect_error", this, nameof(OnConnectError));
			_plugin.Connect("purchases_updated", this, nameof(OnPurchasesUpdated));
			_plugin.Connect("purchase_error", this, nameof(OnPurchaseError));
			_plugin.Connect("sku_details_query_completed", this, nameof(OnSkuDetailsQueryCompleted));
			_plugin.Connect("sku_details_query_error", this, nameof(OnSkuDetailsQueryError));
			_plugin.Connect("purchase_acknowledged", this, nameof(OnPurchaseAcknowledged));
			_plugin.Connect("purchase_acknowledgement_error", this, nameof(OnPurchaseAcknowledgementError));
		}

		/// <summary>
		/// Requires IsAvailable: this and the calls below go to _plugin with no null check.
		/// </summary>
		public void StartConnection() => _plugin.Call("startConnection");

		public void QuerySkuDetails(string[] skus, PurchaseType type) => _plugin.Call("querySkuDetails", skus, TypeName(type));

		public PurchasesResult QueryPurchases(PurchaseType type) =>
			new PurchasesResult((GodotArrayDictionary) _plugin.Call("queryPurchases", TypeName(type)));

		public BillingResult Purchase(string sku) => new BillingResult((GodotArrayDictionary) _plugin.Call("purchase", sku));

		public void AcknowledgePurchase(string purchaseToken) => _plugin.Call("acknowledgePurchase", purchaseToken);

		/// <summary>
		/// Any value other than InApp becomes "subs".
		/// </summary>
		private static string TypeName(PurchaseType type) => type == PurchaseType.InApp ? "inapp" : "subs";

		private void OnConnected() => EmitSignal(nameof(Connected));
		private void OnDisconnected() => EmitSignal(nameof(Disconnected));
		/// <summary>
		/// Takes the plugin's two arguments so the connection matches, but ConnectError carries
		/// neither of them.
		/// </summary>
		private void OnConnectError(int code, string message) => EmitSignal(nameof(ConnectError));
		private void OnPurchasesUpdated(GodotArray purchases) => EmitSignal(nameof(PurchasesUpdated), purchases);
		private void OnPurchaseError(int code, string message) => EmitSignal(nameof(PurchaseError), code, message);
		private void OnSkuDetailsQueryCompleted(GodotArray skuDetails) => EmitSignal(nameof(SkuDetailsQueryCompleted), skuDetails);
		/// <summary>
		/// The plugin's third argument, the list of skus, is dropped.
		/// </summary>
		private void OnSkuDetailsQueryError(int code, string message, string[] skus) =>
			EmitSignal(nameof(SkuDetailsQueryError), code, message);
		private void OnPurchaseAcknowledged(string purchaseToken) => EmitSignal(nameof(PurchaseAcknowledged), purchaseToken);
		/// <summary>
		/// The purchase token is dropped, so a listener cannot tell from this signal which
		/// acknowledgement failed.
		/// </summary>
		private void OnPurchaseAcknowledgementError(int code, string message, string purchaseToken) =>
			EmitSignal(nameof(PurchaseAcknowledgementError), code, message);
	}
}
