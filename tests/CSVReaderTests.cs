/*
 * Checks CSVReader on a temporary file holding a quoted comma and a blank line: two rows, header
 * keys in column order, and every value kept as a string.
 */
using System.IO;
using System.Linq;
using Xunit;

public class CSVReaderTests
{
    [Fact]
    public void ReadsRowsUnderHeaderKeysInColumnOrder()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "id,name,x\n1,\"Far, Away\",3\n\n2,Near,4\n");
        var rows = CSVReader.Read(file);
        Assert.Equal(2, rows.Count);
        Assert.Equal(new[] { "id", "name", "x" }, rows[0].Keys.ToArray());
        Assert.Equal(new object[] { "1", "Far, Away", "3" }, rows[0].Values.ToArray());
        Assert.Equal("Near", rows[1]["name"]);
    }
}
