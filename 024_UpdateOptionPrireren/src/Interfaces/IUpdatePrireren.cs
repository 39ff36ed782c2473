/*
 * Declares the update front end: start an update, status, running state, error text, connection,
 * tool version, IP address, device finder.
 */
namespace UpdateOptionPrireren.Interfaces 
{
	public interface IUpdatePrireren
	{
		int StartUpdate();
		
		string GetUpdateStatus();
		
		bool UpdateExecuting();
		
		string ErrorMessage();
		
		bool IsConnected();
		
		string ToolVersion();
		
		string GetIPAddress();
		
		bool SetIPAddress(string ipAdr);

		void StopDeviceFinder();
	}
} /* namespace UpdateOptionPrireren.Interfaces */
