// Part of the TRACS server stand-in: an OData $filter of comparisons (Property eq|ne literal, either way round) joined
// by and/or, with parentheses, as a predicate over a row. Anything else is a FormatException (answered 400).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MimeRixTracsServer;

/// <summary>
/// Tokenizes the whole text first, then parses it by recursive descent, or over and over
/// comparisons, into one composed predicate that Parse returns.
/// </summary>
internal sealed class Filter
{
    /// <summary>
    /// Names cannot hold '/', so paths like Vehicle/Id, which OData allows, fail here as syntax
    /// errors.
    /// </summary>
    private static readonly Regex _token = new(@"\s*('(?:[^']|'')*'|-?\d+(?:\.\d+)?|[A-Za-z_][A-Za-z0-9_]*|\(|\))");

    private readonly List<string> _tokens = new();
    private int _next;

    private Filter(string text)
    {
        int at = 0;
        for (Match m = _token.Match(text); m.Success && m.Index == at; m = m.NextMatch())
        {
            _tokens.Add(m.Groups[1].Value);
            at = m.Index + m.Length;
        }
        if (text.Substring(at).Trim().Length > 0)
            throw new FormatException("Syntax error in $filter at position " + at + ".");
    }

    internal static Func<JsonObject, bool> Parse(string text)
    {
        var filter = new Filter(text);
        var predicate = filter.ParseOr();
        if (filter._next < filter._tokens.Count)
            throw new FormatException("Syntax error in $filter at '" + filter._tokens[filter._next] + "'.");
        return predicate;
    }

    private string? Peek => _next < _tokens.Count ? _tokens[_next] : null;

    private string Take() => Peek is string token ? _tokens[_next++] : throw new FormatException("$filter ends too early.");

    private Func<JsonObject, bool> ParseOr()
    {
        var left = ParseAnd();
        while (Peek == "or")
        {
            Take();
            var l = left;
            var r = ParseAnd();
            left = row => l(row) || r(row);
        }
        return left;
    }

    private Func<JsonObject, bool> ParseAnd()
    {
        var left = ParseComparison();
        while (Peek == "and")
        {
            Take();
            var l = left;
            var r = ParseComparison();
            left = row => l(row) && r(row);
        }
        return left;
    }

    private Func<JsonObject, bool> ParseComparison()
    {
        if (Peek == "(")
        {
            Take();
            var inner = ParseOr();
            if (Take() != ")")
                throw new FormatException("')' expected in $filter.");
            return inner;
        }
        var left = ParseOperand();
        string op = Take();
        var right = ParseOperand();
        return op switch
        {
            "eq" => row => left(row) == right(row),
            "ne" => row => left(row) != right(row),
            _ => throw new FormatException("Operator '" + op + "' is not supported in $filter."),
        };
    }

    /// <summary>
    /// An operand as a comparable text: null, 's:' + a string, 'n:' + a number, 'b:' + true or false.
    /// </summary>
    private Func<JsonObject, string?> ParseOperand()
    {
        string token = Take();
        if (token.StartsWith('\''))
        {
            string text = "s:" + token[1..^1].Replace("''", "'");
            return _ => text;
        }
        if (char.IsDigit(token[0]) || token[0] == '-')
        {
            string number = "n:" + double.Parse(token, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
            return _ => number;
        }
        switch (token)
        {
            case "null": return _ => null;
            case "true": case "false": return _ => "b:" + token;
            case "and": case "or": case "eq": case "ne": case "(": case ")":
                throw new FormatException("Operand expected in $filter at '" + token + "'.");
        }
        // A property the row lacks reads as null here, whereas an OData service rejects an unknown
        // property.
        return row => Comparable(row[token]);
    }

    private static string? Comparable(JsonNode? node) => node?.GetValueKind() switch
    {
        null or JsonValueKind.Null => null,
        JsonValueKind.Number => "n:" + node.GetValue<double>().ToString("R", CultureInfo.InvariantCulture),
        JsonValueKind.True => "b:true",
        JsonValueKind.False => "b:false",
        _ => "s:" + node.ToString(),
    };
}
