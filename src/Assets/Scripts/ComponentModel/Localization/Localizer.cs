namespace Ixvalin.ComponentModel.Localization
{
	// Localized texts. The keys are the English texts and the app ships English only,
	// so a key is its own text.
	public sealed class Localizer
	{
		#region Properties

		public static Localizer Default { get; } = new Localizer();

		/// <summary>
		/// Returns the key unchanged, null included.
		/// </summary>
		public string this[string key] {
			get { return key; }
		}

		#endregion
	}
}
