/*
 * Builds a case-insensitive map from switch name to an optional value. It can read one command
 * string split at slash or dash separators, or an argument array where only items starting with a
 * slash begin a switch. Names are stored lower-cased, and every lookup lower-cases its key.
 * GetValue consumes an entry, while Contains and ToString leave it in place.
 */
namespace OfficeToolPlus.ConsoleHelper.Functions;

internal class CommandParser : IDisposable
{
    // Separators that start a switch.
    private static readonly string[] _separators = [" /", " --", " -"];

    private readonly Dictionary<string, string?> _commands;

    internal CommandParser(string command)
    {
        this._commands = [];

        // The leading space lets a switch at the very start match a separator, so "/src C:\dir /x"
        // splits into the pieces "src C:\dir" and "x".
        command = " " + command;
        string[] pieces = command.Split(_separators, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (string piece in pieces)
        {
            // Splits once at the first space or colon, so "src C:\dir" and "src:C:\dir" both give
            // src with C:\dir. A repeated switch name makes Dictionary.Add throw.
            string[] parts = piece.Split([' ', ':'], 2);
            if (parts.Length == 2)
            {
                this._commands.Add(parts[0].ToLower(), parts[1].Trim('\"'));
            }
            else
            {
                this._commands.Add(parts[0].ToLower(), null);
            }
        }
    }

    internal CommandParser(string[] commands)
    {
        this._commands = [];

        for (int i = 0; i < commands.Length; i++)
        {
            if (commands[i].StartsWith('/'))
            {
                commands[i] = commands[i][1..];
                // A following item without a slash becomes the value, and ++i skips it. Otherwise
                // a colon form such as /todir:D:\out splits at its first colon, and a bare switch
                // maps to null. Stray items without a slash are skipped.
                if (i < commands.Length - 1 && !commands[i + 1].StartsWith('/'))
                {
                    this._commands.Add(commands[i].ToLower(), commands[++i].Trim('\"'));
                }
                else
                {
                    string[] parts = commands[i].Split([':'], 2);
                    if (parts.Length == 2)
                    {
                        this._commands.Add(parts[0].ToLower(), parts[1].Trim('\"'));
                    }
                    else
                    {
                        this._commands.Add(parts[0].ToLower(), null);
                    }
                }
            }
        }
    }

    internal bool Contains(string key)
    {
        key = key.ToLower();
        return this._commands.ContainsKey(key);
    }

    internal string[] GetKeys()
    {
        return [.. this._commands.Keys];
    }

    /// <summary>
    /// Removes the entry it reads, so a second call for the same key returns null, just as a switch
    /// given without a value does.
    /// </summary>
    internal string? GetValue(string key)
    {
        if (this._commands.TryGetValue(key.ToLower(), out string? value))
        {
            _ = this._commands.Remove(key.ToLower());
            return value;
        }
        return null;
    }

    internal bool RemoveKey(string key)
    {
        return this._commands.Remove(key.ToLower());
    }

    internal int Count()
    {
        return this._commands.Count;
    }

    public override string ToString()
    {
        // With entries add = "a|b", x = null and ch = Y, this yields /add "a|b" /x /ch Y in
        // enumeration order. The [1..] drops the first leading space, and an empty map gives an
        // empty string.
        string output = string.Empty;
        // Reads each value in place, so the parser keeps its keys.
        foreach (string key in this._commands.Keys)
        {
            string? value = this._commands[key];
            if (value != null)
            {
                if (value.Contains(' ') || value.Contains('|'))
                {
                    output += $" /{key} \"{value}\"";
                }
                else
                {
                    output += $" /{key} {value}";
                }
            }
            else
            {
                output += $" /{key}";
            }
        }
        if (string.IsNullOrEmpty(output)) return string.Empty;
        return output[1..];
    }

    private bool disposedValue;
    protected virtual void Dispose(bool disposing)
    {
        // The flag turns repeated Dispose calls into no-ops; after clearing, every lookup finds
        // nothing.
        if (!this.disposedValue)
        {
            if (disposing)
            {
                this._commands.Clear();
            }
            this.disposedValue = true;
        }
    }

    public void Dispose()
    {
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
