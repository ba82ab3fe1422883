/*
 * Checks the primary key that myDoubleMetaphone produces for a set of names, including that an
 * empty name gives an empty key.
 */
using Xunit;

public class DoubleMetaphoneTests
{
    /// <summary>
    /// Uses a fresh instance for each name and reads PrimaryKey after DoubleMetaphone has run on
    /// it.
    /// </summary>
    private static string Key(string mName)
    {
        myDoubleMetaphone dm = new myDoubleMetaphone();
        dm.DoubleMetaphone(mName);
        return dm.PrimaryKey.ToString();
    }

    [Theory]
    [InlineData("Smith", "SM0")]
    [InlineData("Schmidt", "XMT")]
    [InlineData("Thomas", "TMS")]
    [InlineData("Knight", "NT")]
    [InlineData("Xavier", "SF")]
    [InlineData("Phillips", "FLPS")]
    [InlineData("Jackson", "JKSN")]
    [InlineData("Gough", "KF")]
    [InlineData("Caesar", "SSR")]
    [InlineData("Wright", "RT")]
    [InlineData("Charles", "XRLS")]
    [InlineData("Christopher", "KRST")]
    [InlineData("Cherry", "XR")]
    [InlineData("McHugh", "MK")]
    [InlineData("Rogier", "RJ")]
    [InlineData("Ghislane", "JLN")]
    [InlineData("", "")]
    public void PrimaryKeyOfNames(string mName, string mKey)
    {
        Assert.Equal(mKey, Key(mName));
    }
}
