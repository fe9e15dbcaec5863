namespace Evdador.Configuration
{
	/// <summary>
	/// Serves as the container for configuration settings on a per-user basis.
	/// </summary>
	public sealed class UserConfiguration
	{
		/// <summary>
		/// Holds no state, so any number of instances may be created.
		/// </summary>
		public UserConfiguration()
		{

		}

		/// <summary>
		/// Does nothing and reads no file, so calling it never fails.
		/// </summary>
		public void Open()
		{
		}
	}
}
