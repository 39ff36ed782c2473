/*
 * Links COM streams and files for offline plugins. Load copies a COM stream into an in-memory
 * Stream and then calls a delegate that the plugin sets. Save copies a COM stream into a file
 * chosen in a save dialog, whose filter is built from the factory's extension list.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;

namespace Welvalia.Sculi.Framework
{
	[ComVisible(true)]
	public class SculiOfflineBase
	{
		public MemoryStream Stream { get; set; }
		/// <summary>
		/// Both copy loops read five bytes at a time and stop on the first short read; a 10-byte
		/// stream reads 5, 5, then 0.
		/// </summary>
		private static int _byteMaxRead = 5;
		private byte[] _byteArray = new byte[_byteMaxRead];
		IntPtr _pByteRead = Marshal.AllocHGlobal(4);
		int _bytesReturned;
		int _byteRead;
		ISculiOfflinePluginFactory _pluginFactory;

		public SculiOfflineBase(ISculiOfflinePluginFactory pluginFactory)
		{
			_pluginFactory = pluginFactory;
		}

		public Boolean Load(object oStream)
		{
			System.Runtime.InteropServices.ComTypes.IStream comStream = (System.Runtime.InteropServices.ComTypes.IStream)oStream;
			this.Stream = new MemoryStream();
			do
			{
				comStream.Read(_byteArray, _byteMaxRead, _pByteRead);
				_bytesReturned = Marshal.ReadInt32(_pByteRead);
				this.Stream.Write(_byteArray, 0, _bytesReturned);
			} while (_byteMaxRead == _bytesReturned);
			this.Stream.Seek(0, SeekOrigin.Begin);
			// LoadMethodDelegate must be set before Load, because the result comes from calling it
			// after the stream is rewound.
			return this.LoadMethodDelegate();
		}

		public string Filter
		{
			get
			{
				string extensions = _pluginFactory.GetFileExtensions();
				string[] exts = extensions.Split(new char[] { ';' });
				StringBuilder filterBuilder = new StringBuilder(4 * exts.Length);
				foreach (string ext in exts)
				{
					// Example: extensions "csv;txt" give "<csv desc> (*.csv)|*.csv|<txt desc>
					// (*.txt)|*.txt|" before the final catch-all entry.
					filterBuilder.AppendFormat("{0} (*.{1})|*.{1}|", _pluginFactory.GetFileDescription(ext), ext);
				}
				filterBuilder.Append("All files (*.*)|*.*");
				return filterBuilder.ToString();
			}
		}

		public string Title { get; set; }
		public Boolean Save(object oStream)
		{
			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.Filter = this.Filter;
			fileDialog.Title = this.Title;
			fileDialog.ShowDialog();
			// A cancelled dialog leaves FileName empty and skips writing; true is returned either
			// way.
			if (fileDialog.FileName != "")
			{	
				System.Runtime.InteropServices.ComTypes.IStream stream = (System.Runtime.InteropServices.ComTypes.IStream)oStream;
				FileStream file = new FileStream(fileDialog.FileName, FileMode.Create);
				stream.Seek(0, (int)SeekOrigin.Begin, IntPtr.Zero);
				do
				{
					stream.Read(_byteArray, _byteMaxRead, _pByteRead);
					_byteRead = Marshal.ReadInt32(_pByteRead);
					file.Write(_byteArray, 0, _byteRead);
				} while (_byteMaxRead == _byteRead);
				file.Flush();
				file.Close();
			}
			return true;
		}

		public LoadDelegate LoadMethodDelegate
		{
			get;
			set;
		}
	}
}
