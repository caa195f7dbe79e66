/*
 * Builds a real Form1 each time and reaches its private grid, report string and click handler
 * through reflection, then checks the worklist rows and the HTML of the report shown at start and
 * after clicks.
 */
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SRReport;
using Xunit;

// Each test opens a real Form1 on the files in tests/DICOMOBJ: a_us.dcm, an image of b_sr.dcm's study;
// b_sr.dcm, an SR of 05/11/2026; c_sr.dcm, an SR of 14/02/2025 with Body Part Examined only and no
// institution, study ID, accession number or flags; d_sr.dcm, an SR whose Study Date is written 2024.03.09.
public class Form1Tests
{
    /// <summary>
    /// The grid, the report string and the click handler are all private instance members, so each
    /// lookup needs these flags; with others GetField or GetMethod gives null.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    static T Field<T>(Form1 form, string name)
    {
        // A misspelt name makes GetField give null and throw here, and a field of another type
        // fails the cast.
        return (T)typeof(Form1).GetField(name, Private).GetValue(form);
    }

    static void AssertInOrder(string html, params string[] parts)
    {
        // Each part is escaped so that quotes and parentheses match literally, and the parts are
        // joined with ".*". "(?s)" lets the dot cross newlines, so parts may sit on different
        // lines but must come in the given order: "A", "B" become "(?s)A.*B", which fails on "B
        // then A".
        Assert.Matches("(?s)" + string.Join(".*", parts.Select(Regex.Escape)), html);
    }

    [Fact]
    public void WorklistListsTheSrFilesNewestStudyFirst()
    {
        using (Form1 form = new Form1())
        {
            DataGridView grid = Field<DataGridView>(form, "dataGridView1");
            // Reads each cell's FormattedValue, so dates are compared as the grid shows them, not
            // as stored.
            string[][] rows = grid.Rows.Cast<DataGridViewRow>()
                .Select(row => row.Cells.Cast<DataGridViewCell>().Select(cell => cell.FormattedValue.ToString()).ToArray()).ToArray();
            // Only the three SR files are listed; a_us.dcm is not.
            Assert.Equal(3, rows.Length);
            Assert.Equal(new[] { "HN001", "DOE^JANE", "ABDOMEN ULTRASOUND", "05/11/2026", "US" }, rows[0].Take(5));
            Assert.EndsWith("b_sr.dcm", rows[0][5]);
            // c_sr.dcm has Body Part Examined only, so "CHEST" in the third column comes from that
            // element.
            Assert.Equal(new[] { "HN002", "ROE^JOHN", "CHEST", "14/02/2025", "SR" }, rows[1].Take(5));
            Assert.EndsWith("c_sr.dcm", rows[1][5]);
            // d_sr.dcm's dotted date is expected to show blank and to sort after both dated rows.
            Assert.Equal(new[] { "HN003", "POE^ANN", "", "", "SR" }, rows[2].Take(5));
            Assert.EndsWith("d_sr.dcm", rows[2][5]);
        }
    }

    [Fact]
    public void ReportAtStartIsTheFirstRowsFile()
    {
        using (Form1 form = new Form1())
        {
            // Before any click, the form already holds the report of row 0, b_sr.dcm.
            AssertInOrder(Field<string>(form, "htmlValue"),
                "<h1><font color='blue'>Abdominal Ultrasound Report</font></h1>", "Envision Hospital",
                "<b>Patient's Name : </b>DOE^JANE", "<b>Patient ID : </b>HN001",
                "<b>Patient's Birth Date : </b>14/02/1980", "<b>Patient's Sex : </b>F",
                "<b>Study Date : </b>05/11/2026", "<b>Study ID : </b>ST1001", "<b>Accession Number : </b>ACC1001",
                "<b>Completion Flag : </b>COMPLETE", "<b>Verification Flag : </b>VERIFIED",
                "<b>Findings</b>", "<b>Liver</b>", "<font color='black'>Normal echotexture</font>",
                "<b>Liver length</b>", "12.5");
        }
    }

    [Fact]
    public void ClickOnARowShowsThatFilesReport()
    {
        using (Form1 form = new Form1())
        {
            Click(form, 1);
            string html = Field<string>(form, "htmlValue");
            AssertInOrder(html,
                "<h1><font color='blue'>Chest X-Ray Report</font></h1>",
                "<b>Patient's Name : </b>ROE^JOHN", "<b>Patient ID : </b>HN002", "<b>Patient's Birth Date : </b>03/07/1965");
            // Nothing of the report shown before stays where the clicked file has no such element.
            foreach (string earlier in new[] { "Envision Hospital", "ST1001", "ACC1001", "COMPLETE", "VERIFIED" })
            {
                Assert.DoesNotContain(earlier, html);
            }

            Click(form, 2);
            AssertInOrder(Field<string>(form, "htmlValue"), "<b>Patient's Name : </b>POE^ANN", "<b>Patient ID : </b>HN003");

            // Row 51 and on: 50 more rows of b_sr.dcm's study, listed before the older ones.
            DataTable table = (DataTable)Field<DataGridView>(form, "dataGridView1").DataSource;
            for (int i = 0; i < 50; i++)
            {
                table.Rows.Add(table.Rows[0].ItemArray);
            }
            // With 51 rows of b_sr.dcm's study and two others, index 50 holds a copy of row 0, so
            // DOE^JANE's report is expected.
            Click(form, 50);
            AssertInOrder(Field<string>(form, "htmlValue"), "<b>Patient's Name : </b>DOE^JANE", "<b>Patient ID : </b>HN001");
        }
    }

    static void Click(Form1 form, int row)
    {
        // The handler gets a null sender and column 0, so these tests hold only while it reads
        // nothing but the row index.
        typeof(Form1).GetMethod("dataGridView1_CellClick", Private)
            .Invoke(form, new object[] { null, new DataGridViewCellEventArgs(0, row) });
    }
}
