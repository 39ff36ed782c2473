/*
 * Checks whether a target host answers ping and logs progress and the outcome. Pings run in up to
 * ten rounds, each making up to TimeoutSeconds attempts and stopping early on the first answer.
 */
namespace UpdateOptionPrireren.CommunicationLayer
{
    using UpdateOptionPrireren.CommonTools;
    using UpdateOptionPrireren.CommonTools.Core;

    public class Ping
    {        
        public static bool VerifyTargetConnection(string target, uint TimeoutSeconds, bool verbose = false, bool bLog = true, bool noLoop = false)
        {
            bool boolRes = false;
            
            if (bLog)
            {
                UpdatePrireren.Log(Logging.__("_infoPingTarget"), logToFileAndStdout: false, addNewLine: true);                
                if (verbose)
                    UpdatePrireren.Log(Logging.__("_infoEstablishingConnection"), logToFileAndStdout: true, addNewLine: false);
            }

            // There are at most 10 rounds of up to TimeoutSeconds pings each. With TimeoutSeconds
            // 3, a silent host gets 30 pings. With TimeoutSeconds 0, nothing is pinged and the
            // result is false.
            for (int i = 1; i <= 10; i++)
            {
                for (uint j = 0; j < TimeoutSeconds && !boolRes; j++)
                {
                    boolRes = CommunicationUtils.PingHost(target);
                    if (verbose & bLog)
                        UpdatePrireren.Log(".", logToFileAndStdout: true, addNewLine: false);
                }
                // noLoop limits the check to the first round. A success ends the outer loop, since
                // the inner loop already stops once boolRes is true.
                if (boolRes || noLoop)
                    break;
            }

            if (bLog)
            {
                UpdatePrireren.Log("", logToFileAndStdout: true, addNewLine: true);
                UpdatePrireren.Log(Logging.__("_infoTargetConnection") + (boolRes ? "OK" : Logging.__("_infoFailed")), logToFileAndStdout: false, addNewLine: true);
            }
            return boolRes;
        }
    }
}
