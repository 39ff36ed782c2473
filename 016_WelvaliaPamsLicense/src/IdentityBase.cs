namespace Welvalia.Pams.License
{
    public class IdentityBase
    {
    }
}
