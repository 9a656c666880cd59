/*
 * Pins down how CommandParser behaves when built from an array of tokens and when built from a
 * single string. Switches start with /, - or --, match without regard to case, and take their
 * value from the next token or from the text after a colon. A switch given twice, in any case,
 * makes the constructor throw ArgumentException.
 */
using OfficeToolPlus.ConsoleHelper.Functions;

namespace OfficeToolPlus.Tests.ConsoleHelper;

public class CommandParserTests
{
    [Fact]
    public void ArrayParserTakesTheNextTokenOrTheColonPartAsValue()
    {
        var parser = new CommandParser(["stray", "/CpDir", "C:\\src", "/flag", "/mode:fast"]);

        Assert.Equal("C:\\src", parser.GetValue("cpdir"));
        Assert.True(parser.Contains("FLAG"));
        Assert.Null(parser.GetValue("flag"));
        Assert.Equal("fast", parser.GetValue("mode"));
        // GetValue removed what it read; a token that follows no switch is dropped.
        Assert.Equal(0, parser.Count());
    }

    [Fact]
    public void RepeatingASwitchFailsTheParse()
    {
        Assert.Throws<ArgumentException>(() => new CommandParser(["/log", "/LOG"]));
        Assert.Throws<ArgumentException>(() => new CommandParser("/a 1 /A 2"));
    }

    [Fact]
    public void StringParserSplitsOnEachSwitchPrefix()
    {
        var parser = new CommandParser("/add \"x y\" --channel Current -log");

        Assert.Equal("x y", parser.GetValue("add"));
        Assert.Equal("Current", parser.GetValue("channel"));
        Assert.True(parser.Contains("log"));
    }

    [Fact]
    public void ToStringQuotesValuesWithSpacesOrPipesAndKeepsTheSwitches()
    {
        var parser = new CommandParser(["/a", "x y", "/b", "p|q", "/c", "plain", "/d"]);

        Assert.Equal("/a \"x y\" /b \"p|q\" /c plain /d", parser.ToString());
        // A second call gives the same text, and the value can still be read afterwards, so
        // ToString leaves the parsed switches in place.
        Assert.Equal("/a \"x y\" /b \"p|q\" /c plain /d", parser.ToString());
        Assert.Equal("plain", parser.GetValue("c"));
    }
}
