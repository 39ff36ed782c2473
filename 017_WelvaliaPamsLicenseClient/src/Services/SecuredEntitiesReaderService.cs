using JetBrains.Annotations;
using Welvalia.Identity.Contracts;
using Welvalia.Pams.License.Client.Services.Contracts;
using SystemInterface;
using SystemInterface.Attributes;
using System.Collections.Generic;

namespace Welvalia.Pams.License.Client.Services
{
  /// <summary> 
  /// Provides the entities how are provided by the applications in the licenses inside the license file.
  /// </summary>
  [GenerateFactory(typeof(ISecuredEntitiesReaderServiceFactory))]
  public class SecuredEntitiesReaderService : SecuredEntitiesReaderServiceBase, ISecuredEntitiesReaderService
  {
    /// <summary>
    /// This only passes its dependencies to the base class.
    /// </summary>
    public SecuredEntitiesReaderService(ILiuipValidatorFactory liuipValidatorFactory, [NotNull] IDateTime dateTimeWrap,
      [NotNull] IApplicationProvider applicationProvider) : base(liuipValidatorFactory, dateTimeWrap,
      applicationProvider)
    {
    }


    /// <summary>
    /// The option's entities are returned as they are, with no filtering or copying.
    /// </summary>
    protected override IEnumerable<string> GetEntities(Option role)
    {
      return role.SecuredEntities;
    }
  }
}
