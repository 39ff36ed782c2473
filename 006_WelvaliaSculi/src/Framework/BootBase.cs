/*
 * Keeps one process-wide host object, created lazily from a registered COM class and shared by
 * every plugin, and has subclasses register their plugin factory when constructed.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	public abstract class BootBase
	{
		#region Singleton
		private static Object _lock = new object(); // Verrou.
		private static volatile ISculi _sculiSingleton; // Instance (au final) unique.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private static ISculi SculiSingleton()
		{
			// The lock and the Synchronized attribute both serialise creation, so concurrent first
			// calls create the host only once.
			lock (_lock)
			{
				if (_sculiSingleton == null)
				{
					Guid guid = new Guid("B19D28A6-7696-406B-94AD-E721A0D7171C"); // Nom du Host.
					_sculiSingleton = (ISculi)Activator.CreateInstance(Type.GetTypeFromCLSID(guid));
				}
			}
			return _sculiSingleton; // Instance (au final) unique.
		}
		#endregion

		public static ISculi Sculi
		{
			get
			{
				return SculiSingleton();
			}
		}

		public static Boolean IsSculiStarted
		{
			get
			{
				// This reads the field directly, so it stays false until Sculi has been read once.
				return (_sculiSingleton != null);
			}
		}

		public BootBase() {
			RegisterPluginFactory();
		}
		public abstract void RegisterPluginFactory();
	}
}
