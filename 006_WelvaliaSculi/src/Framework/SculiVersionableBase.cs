using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	[ComVisible(true)]
	public class SculiVersionableBase : ISculiVersionable
	{
		#region ISculiVersionable Members

		public string Copyright
		{
			get;
			set;
		}

		public object ReleaseDate
		{
			get;
			set;
		}

		public string Version
		{
			get;
			set;
		}

		#endregion

		/// <summary>
		/// Cette propriété est nécessaire pour que le code ne plante pas mais ne fait rien car on veut pouvoir passer par le code du dessus.
		/// </summary>
		object ISculiVersionable.ReleaseDate
		{
			get { return this.ReleaseDate; }
		}
	}
}
