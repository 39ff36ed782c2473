/*
 * Applies, asynchronously, the taxonomy reassignment the DTO describes.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.BaseData
{
    public interface ITaxonomyReassigner
    {
        Task Reassign(TaxonomyReassignmentDto reassignmentDto);
    }
}
