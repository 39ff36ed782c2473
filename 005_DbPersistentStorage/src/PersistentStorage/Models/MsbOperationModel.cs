using PersistentStorage.Enums;

namespace PersistentStorage.Models
{
    public class MsbOperationModel
    {
        public int Id { get; set; }

        public string MasterId { get; set; }

        public string OperationId { get; set; }

        public MsbOperationTypeEnum OperationType { get; set; }

        public string MsbLocalPath { get; set; }

        public string OperationLocalPath { get; set; }

        public MsbOperationStepEnum Step { get; set; }

        public CloudOperationStateEnum CloudOperationStatus { get; set; }
    }
}
