/*
 * Turns a report generator's output into the text a reader would see. It loads the report
 * definition from the template bytes, attaches each named data set and the parameters, and renders
 * the report to PDF. It then pulls the drawn strings out of the PDF text so tests can assert on
 * titles, headers and rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Grassland.Foundation;
using Microsoft.Reporting.WinForms;

namespace ObsaLin.Services.Tests
{
    /// <summary>
    /// What the shell's document viewer (007 GrasslandDocumentViewer, a WPF window) does with a
    /// generator's data: the layout loaded and given the data sets and parameters. Rendered here to
    /// PDF, whose text lines are returned.
    /// </summary>
    public static class Viewer
    {
        public static string[] Show(DocumentGenerationData data)
        {
            // A `LocalReport` renders in process, with no report server.
            var report = new LocalReport();
            report.LoadReportDefinition(new MemoryStream(data.TemplateStream));
            // Each tuple's first item is the data-set name the definition refers to; the second is
            // its rows.
            data.Data.ForEach(x => report.DataSources.Add(new ReportDataSource(x.Item1, x.Item2)));
            // Report parameters take strings, so each value goes through `ToString`; null stays
            // null.
            report.SetParameters(data.Parameters.Select(x => new ReportParameter(x.Item1, x.Item2 == null ? null : x.Item2.ToString())));
            string mimeType, encoding, extension;
            string[] streams;
            Warning[] warnings;
            // Decoding with single-byte code page 1252 keeps one character per PDF byte, so the
            // text operators can be matched as strings.
            var pdf = Encoding.GetEncoding(1252).GetString(report.Render("PDF", null, out mimeType, out encoding, out extension, out streams, out warnings));
            // Matches each "(…) Tj" text-showing operator in order of appearance and takes the
            // bracketed string. A backslash and the character after it count as one unit, so an
            // escaped ")" does not end the match. The second replace drops each escaping
            // backslash, leaving the literal text.
            return Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\) Tj").Cast<Match>().Select(x => Regex.Replace(x.Groups[1].Value, @"\\(.)", "$1")).ToArray();
        }
    }

    /// <summary>The logged-in user the report generators name.</summary>
    public class Clerk : IGrasslandSecurityGuard
    {
        /// <summary>
        /// The user name the invoice list report is expected to print.
        /// </summary>
        public string CurrentUser => "tester";
        public string Password { get; set; }
        public IPrincipal UserPrincipal { get; set; }
        public event Action UserChanged, UserLogOff, UserLogOn;
        public void AddUserToRole(string username, string[] roles) => throw new NotSupportedException();
        public bool Authenticate(string username, string password) => throw new NotSupportedException();
        /// <summary>
        /// Always true, so report generation passes every authorization check; every account
        /// operation throws `NotSupportedException`.
        /// </summary>
        public bool Authorized(string rule) => true;
        public void ChangePassword(string username, string oldPassword, string newPassword) => throw new NotSupportedException();
        public bool CreateUser(string username, string password, string email = null) => throw new NotSupportedException();
        public void Logout() => throw new NotSupportedException();
        public void ResetPassword(string username) => throw new NotSupportedException();
        public void UnblockUser(string username) => throw new NotSupportedException();
        public bool ValidateUser(string username, string password) => throw new NotSupportedException();
        public string[] GetRoles(string username) => throw new NotSupportedException();
    }
}
