using Regex = System.Text.RegularExpressions.Regex;
using Welvalia.Identity;
using Xunit;

public class LiuipTests
{
    private static readonly LiuipValidatorFactory Factory = new LiuipValidatorFactory(new FixedLiuidDefintionProvider());

    [Theory]
    [InlineData("sculi:5", "sculi:5", true)]
    [InlineData("sculi:5", "sculi:6", false)]
    [InlineData("sculi:5", "lidis:5", false)] // other key
    [InlineData("sculi:*", "sculi:h1F", true)] // wildcard, hex value
    [InlineData("sculi:1,3,5..7", "sculi:6.5", true)] // list with a range
    [InlineData("sculi:1,3,5..7", "sculi:4", false)]
    [InlineData("sculi:>=h10", "sculi:15", false)] // comparison, hex bound
    [InlineData("lidis:{ab.*}", "lidis:abc", true)] // regular expression
    [InlineData("lidis:{ab.*}", "lidis:xabc", false)]
    [InlineData("lidis:Abc", "lidis:abc", false)] // S is case-sensitive
    [InlineData("Object.Ref:myid:Welvalia:LIS:UniqueId", "Object.Ref:MyId:welvalia:LIS:UniqueId:X1", true)] // s ignores case, trailing qualifiers left open
    [InlineData("Lioba:1::3", "Lioba:1:9:3:4", true)] // empty qualifier matches anything
    [InlineData("lmb.motorecu:a:1:2:3:4:5:6:7:8:9:a..5", "lmb.motorecu:a:1:2:3:4:5:6:7:8:9:z9:1", true)] // R ranks letters before digits
    [InlineData("sculi:1..10", "sculi:", false)] // malformed LIUID
    [InlineData("sculi:1..", "sculi:1", false)] // malformed LIUIP
    public void LiuidIsCheckedAgainstLiuip(string liuip, string liuid, bool expected)
    {
        Assert.Equal(expected, Factory.GetLiuidValidator(liuip)(liuid));
        Assert.Equal(expected, Factory.GetLiuipValidator(liuid)(liuip));
    }

    [Fact]
    public void ExtractLiuipJoinsCaptureGroups()
    {
        Assert.Equal("sculi:12", Factory.ExtractLiuip("sculi:x12", new Regex(@"^(sculi:)x(\d+)")));
        Assert.Equal("sculi:x12", Factory.ExtractLiuip("sculi:x12", new Regex(@"^sculi:x\d+")));
        Assert.Null(Factory.ExtractLiuip("lidis:a", new Regex("sculi")));
    }
}
