// Stands in for the rendering and export engine of DevExpress XtraReports 10.2 (not served): writes
// the report as 022_ReportClasses built it in plain form. Text, CSV, HTML, MHT (one HTML part), RTF
// and a text-only PDF are written as such; the image export draws the text lines; XLS and XLSX are
// written as CSV, as their first line says. Preview and print write the text lines to the console.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UI
{
    internal static class PlainRenderer
    {
        /// <summary>Report units (1/100 inch) per character of the plain text forms.</summary>
        private const float UnitsPerChar = 8f;

        /// <summary>
        /// What prints, in order: the report's bands (their controls top to bottom) and the controls
        /// added to the report itself.
        /// </summary>
        private static IEnumerable<XRControl> Elements(XtraReport report)
        {
            foreach (var control in report.Controls)
            {
                if (control is Band)
                {
                    foreach (var child in control.Controls.OrderBy(c => c.LocationF.Y))
                    {
                        yield return child;
                    }
                }
                else
                {
                    yield return control;
                }
            }
        }

        /// <summary>
        /// A control's text with each [Parameters.Name] replaced by that parameter's value.
        /// </summary>
        private static string TextOf(XtraReport report, XRControl control)
        {
            return Regex.Replace(control.Text ?? "", @"\[Parameters\.(\w+)\]", m =>
            {
                var parameter = report.Parameters.FirstOrDefault(p => p.Name == m.Groups[1].Value);
                return parameter == null ? m.Value : Convert.ToString(parameter.Value);
            });
        }

        private static string PictureText(XRPictureBox picture)
        {
            return picture.Image == null ? "[picture]" : $"[picture {picture.Image.Width}x{picture.Image.Height} {picture.Sizing}]";
        }

        private static string Pad(string text, XRTableCell cell)
        {
            int width = Math.Max(1, (int)(cell.WidthF / UnitsPerChar));
            int space = Math.Max(0, width - text.Length);
            var name = cell.TextAlignment.ToString();
            if (name.EndsWith("Right")) return new string(' ', space) + text;
            if (name.EndsWith("Center")) return new string(' ', space / 2) + text + new string(' ', space - space / 2);
            return text + new string(' ', space);
        }

        internal static List<string> Lines(XtraReport report)
        {
            var lines = new List<string>();
            foreach (var control in Elements(report))
            {
                if (control is XRTable table)
                {
                    lines.AddRange(table.Rows.Select(row => "|" + string.Join("|", row.Cells.Select(c => Pad(TextOf(report, c), c))) + "|"));
                }
                else if (control is XRPictureBox picture)
                {
                    lines.Add(PictureText(picture));
                }
                else
                {
                    lines.AddRange(TextOf(report, control).Replace("\r", "").Split('\n'));
                }
            }
            return lines;
        }

        internal static void ToConsole(XtraReport report, string what)
        {
            // DevExpress shows a preview window or sends pages to a printer; this stub only writes
            // the text lines to the console.
            Console.WriteLine($"--- {what} (DevExpress stand-in, plain text) ---");
            Lines(report).ForEach(Console.WriteLine);
            Console.WriteLine("--- end ---");
        }

        internal static void WriteText(XtraReport report, string path)
        {
            File.WriteAllLines(path, Lines(report));
        }

        /// <summary>
        /// One record per label and per table row; pictures are left out. With a format name, the
        /// first record says that format was written as CSV.
        /// </summary>
        internal static void WriteCsv(XtraReport report, string path, string format)
        {
            var records = new List<IEnumerable<string>>();
            // DevExpress writes real XLS or XLSX workbooks; this stub writes CSV under that name
            // and says so in the first record.
            if (format != null)
            {
                records.Add(new[] { $"{format} export written as plain CSV by the DevExpress stand-in" });
            }
            foreach (var control in Elements(report))
            {
                if (control is XRTable table)
                {
                    records.AddRange(table.Rows.Select(row => row.Cells.Select(c => TextOf(report, c))));
                }
                else if (!(control is XRPictureBox))
                {
                    records.Add(new[] { TextOf(report, control) });
                }
            }
            File.WriteAllLines(path, records.Select(r => string.Join(",", r.Select(CsvField))));
        }

        private static string CsvField(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static string Css(TextAlignment alignment)
        {
            var name = alignment.ToString();
            var vertical = name.StartsWith("Top") ? "top" : name.StartsWith("Bottom") ? "bottom" : "middle";
            return $"text-align:{name.Substring(vertical == "middle" ? 6 : vertical.Length).ToLowerInvariant()};vertical-align:{vertical}";
        }

        private static string Css(Font font)
        {
            return font == null ? "" : $"font-family:'{font.Name}';font-size:{font.SizeInPoints}pt;font-weight:{(font.Bold ? "bold" : "normal")};font-style:{(font.Italic ? "italic" : "normal")};";
        }

        internal static void WriteHtml(XtraReport report, string path, bool mht)
        {
            var html = new StringBuilder();
            if (mht)
            {
                html.Append("MIME-Version: 1.0\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: 8bit\r\n\r\n");
            }
            html.AppendLine($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(report.Name ?? "Report")}</title></head><body>");
            foreach (var control in Elements(report))
            {
                if (control is XRTable table)
                {
                    var border = $"border:{table.BorderWidth}px solid #{table.BorderColor.R:x2}{table.BorderColor.G:x2}{table.BorderColor.B:x2}";
                    html.AppendLine($"<table style=\"border-collapse:collapse;{Css(table.Font)}\">");
                    foreach (var row in table.Rows)
                    {
                        html.Append("<tr>");
                        foreach (var cell in row.Cells)
                        {
                            html.Append($"<td style=\"width:{cell.WidthF}px;{Css(cell.TextAlignment)};{border}\">{WebUtility.HtmlEncode(TextOf(report, cell))}</td>");
                        }
                        html.AppendLine("</tr>");
                    }
                    html.AppendLine("</table>");
                }
                else if (control is XRPictureBox picture && picture.Image != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        picture.Image.Save(stream, ImageFormat.Png);
                        html.AppendLine($"<img width=\"{picture.WidthF}\" height=\"{picture.HeightF}\" alt=\"{PictureText(picture)}\" src=\"data:image/png;base64,{Convert.ToBase64String(stream.ToArray())}\">");
                    }
                }
                else
                {
                    html.AppendLine($"<div style=\"{Css(control.Font)}\">{WebUtility.HtmlEncode(TextOf(report, control))}</div>");
                }
            }
            html.AppendLine("</body></html>");
            File.WriteAllText(path, html.ToString(), new UTF8Encoding(false));
        }

        internal static void WriteRtf(XtraReport report, string path)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fmodern Courier New;}}\f0\fs18" + "\n");
            foreach (var line in Lines(report))
            {
                foreach (var c in line)
                {
                    if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                    else if (c > 127) rtf.Append($"\\u{(short)c}?");
                    else rtf.Append(c);
                }
                rtf.Append("\\par\n");
            }
            File.WriteAllText(path, rtf.Append("}\n").ToString(), Encoding.ASCII);
        }

        /// <summary>
        /// The text lines in Courier on A4 pages (turned for landscape); characters outside Latin-1
        /// become '?'.
        /// </summary>
        internal static void WritePdf(XtraReport report, string path)
        {
            // DevExpress lays out each control with its fonts, borders and pictures; this stub
            // writes only the text lines in Courier.
            float width = report.Landscape ? 842 : 595, height = report.Landscape ? 595 : 842;
            const float margin = 40, fontSize = 9, leading = 11;
            int perPage = (int)((height - 2 * margin) / leading);
            var lines = Lines(report);
            var pages = Enumerable.Range(0, Math.Max(1, (lines.Count + perPage - 1) / perPage))
                                  .Select(p => lines.Skip(p * perPage).Take(perPage).ToList()).ToList();

            // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream per page.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((p, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>"
            };
            for (int i = 0; i < pages.Count; i++)
            {
                var content = new StringBuilder($"BT /F1 {fontSize} Tf {leading} TL {margin} {height - margin - fontSize} Td\n");
                foreach (var line in pages[i])
                {
                    var text = new string(line.Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
                    content.Append($"({text}) Tj T*\n");
                }
                content.Append("ET");
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {width} {height}] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            // Latin-1 writes one byte per character, so the offsets above are byte offsets.
            File.WriteAllText(path, pdf.ToString(), Encoding.GetEncoding("ISO-8859-1"));
        }

        internal static void WriteImage(XtraReport report, string path, ImageFormat format)
        {
            // DevExpress image export renders the report pages as laid out; this stub draws the
            // text lines on one image.
            var lines = Lines(report);
            using (var font = new Font(FontFamily.GenericMonospace, 10))
            using (var bitmap = new Bitmap(Math.Max(400, lines.DefaultIfEmpty("").Max(l => l.Length) * 9 + 40), lines.Count * 18 + 40))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    for (int i = 0; i < lines.Count; i++)
                    {
                        graphics.DrawString(lines[i], font, Brushes.Black, 20, 20 + i * 18);
                    }
                }
                bitmap.Save(path, format);
            }
        }
    }
}
