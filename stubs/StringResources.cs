// Stand-in for the program's hidden string table: each id's own text stands in for its string.
using System.Globalization;

internal sealed class StringResources
{
    internal static string a(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
