namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Constants of the business layer.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// The type stored with a favorite; a query favorite is stored as 0 (MyFavoriteAdd).
		/// </summary>
		public enum FavoriteType
		{
			enumQuery = 0
		}
	}
}
