// Stands in for the parts of Script#'s corlib that src/ calls.
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Runtime.CompilerServices {
    public class PreserveNameAttribute : Attribute {
    }

    public class PreserveCaseAttribute : Attribute {
    }

    public class IgnoreNamespaceAttribute : Attribute {
    }
}

public class List<T> {
    private readonly T[] _items;

    public List(params T[] items) {
        _items = items;
    }

    public T this[int index] {
        get { return _items[index]; }
    }
}

public static class Math {
    public static double Round(double value) {
        return System.Math.Floor(value + 0.5);
    }
}

public class Dictionary {
    public readonly object[] Pairs;

    public Dictionary(params object[] nameValuePairs) {
        Pairs = nameValuePairs;
    }
}

public static class Number {
    /// <summary>
    /// A 0x prefix is not read as hex here, so "0x1A" gives 0, where JavaScript's parseInt gives
    /// 26.
    /// </summary>
    public static double ParseInt(string s) {
        return Parse(s, @"^\s*[-+]?\d+");
    }

    public static double ParseFloat(string s) {
        return Parse(s, @"^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
    }

    private static double Parse(string s, string pattern) {
        var m = Regex.Match(s ?? "", pattern);
        return m.Success ? double.Parse(m.Value, CultureInfo.InvariantCulture) : double.NaN;
    }
}

public static class ScriptExtensions {
    public static char CharAt(this string s, int index) {
        return index < s.Length ? s[index] : '\0';
    }

    public static string Substr(this string s, int start) {
        // A negative start throws here, where JavaScript's substr counts it back from the end of
        // the string.
        return s.Substring(start);
    }

    extension(Type) {
        public static void DeleteField(object o, string name) {
            ((IDictionary)o).Remove(name);
        }
    }
}

public static class Script {
    public static void Literal(string script, params object[] args) {
        Browser.Run(script, args);
    }
}

public class RegExp {
    private readonly Regex _regex;

    public RegExp(string pattern) {
        _regex = new Regex(pattern);
    }

    public bool Test(string s) {
        return _regex.IsMatch(s);
    }
}
