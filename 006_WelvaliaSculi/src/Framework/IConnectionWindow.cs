/*
 * Contract for any object exposing a readable and writable connection string.
 */
namespace Welvalia.Sculi.Framework
{
	public interface IConnectionWindow
	{
		string ConnectionString
		{
			get;
			set;
		}
	}
}
