/*
 * Declares an empty internal class that has no fields or methods.
 */
namespace Welvalia.MCom.Security.NETFramework
{
  class ErrorHelper
  {
  }
}
