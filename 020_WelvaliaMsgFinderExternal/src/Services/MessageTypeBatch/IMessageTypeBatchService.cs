/*
 * Declares the asynchronous batch lookup the controller calls for the POST on messagecodes.xml.
 */
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    public interface IMessageTypeBatchService
    {
        Task<BatchResponseDto> PerformMessageTypeBatchRequestAsync(BatchRequestDto batchRequestDto);
    }
}
