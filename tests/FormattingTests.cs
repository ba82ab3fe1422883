/*
 * Checks the myDataAccess text and number helpers on an instance with an empty connection string;
 * only one searchDate case uses an .MDB data source, which switches the date delimiters to #.
 */
using Xunit;

public class FormattingTests
{
    private readonly myDataAccess data = new myDataAccess("");

    [Fact]
    public void PhoneNumbersAreFormattedBothWaysAndShortOnesDropped()
    {
        // The dots are stripped first, so ten digits come back as an area code in parentheses
        // followed by groups of 3 and 4 digits.
        Assert.Equal("(512) 555-0199", data.fixPhone("512.555-0199".Replace(".", "")));
        Assert.Equal("512-555-0199", data.fixPhoneBack("(512) 555-0199 x12"));
        // Seven digits, or any non-digit character, give an empty string.
        Assert.Equal("", data.fixPhone("555-0199"));
        Assert.Equal("", data.fixPhoneBack("(512) 555-01AB"));
    }

    [Fact]
    public void SoundexKeepsFirstLetterAndCodesTheRest()
    {
        Assert.Equal("R163", data.ToSoundexCode("Robert"));
        Assert.Equal("R163", data.ToSoundexCode("Rupert"));
        // Standard American Soundex: s and c with only h between them are coded once, which gives
        // 261.
        Assert.Equal("A261", data.ToSoundexCode("Ashcraft"));
        Assert.Equal("", data.ToSoundexCode(""));
    }

    [Fact]
    public void CurrencyAndShortDate()
    {
        Assert.Equal("$1,234.50", data.currency("1234.5"));
        Assert.Equal("$0.00", data.currency("abc"));
        Assert.Equal("12/10/2026", data.shortDate("12/10/2026 12:00:00 AM"));
        Assert.Equal("12/10/2026", data.shortDate("12/10/2026"));
    }

    [Fact]
    public void NumbersAndSearchDates()
    {
        Assert.Equal(12, data.toInt("12"));
        Assert.Equal(0, data.toInt("12a"));
        Assert.Equal(2.5, data.toDbl("2.5"));
        Assert.Equal(0, data.toDbl(""));
        Assert.Equal("'12/1/2026'", data.searchDate("2026-12-01"));
        Assert.Equal("#12/1/2026#", new myDataAccess("Data Source=C:\\alarm.MDB").searchDate("12/01/2026"));
    }

    [Fact]
    public void LettersFolderUsesLastTwoDigitsAndCompanyFolder()
    {
        // The number is trimmed, then filed under ALARMED in a folder named by its last two
        // characters, 45.
        Assert.Equal("L:\\ALARMED\\45\\AR12345", data.getDirectory(" AR12345 ", "AR", "L:"));
        // A one-character number is its own folder name, and AC numbers lose their brackets and
        // slash and go under COMPANY.
        Assert.Equal("L:\\ALARMED\\7\\7", data.getDirectory("7", "AR", "L:"));
        Assert.Equal("L:\\COMPANY\\01\\AC01", data.getDirectory("<AC/01>", "AC", "L:"));
        Assert.Equal("", data.getDirectory("  ", "AR", "L:"));
    }
}
