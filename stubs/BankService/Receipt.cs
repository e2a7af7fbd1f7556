// Stands in for the maker's cloud banking service: the bank receipt (dekont) PDFs it hands out.
// Each is a one-page PDF written by hand: a text content stream in the standard Helvetica font.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BankService
{
    public static class Receipt
    {
        // One receipt per transaction; a cheque or bill row also gets the receipt of that paper.
        public static byte[][] For(Account account, Txn t)
        {
            var amount = t.Amount.ToString("N2", CultureInfo.GetCultureInfo("tr-TR")) + " " + account.Currency;
            var lines = new List<string>
            {
                account.BankName + " - Hesap Hareketi Dekontu",
                "IBAN: " + account.Iban,
                "Islem tarihi: " + t.Time.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture),
                "Aciklama: " + t.Description,
                "Tutar: " + amount,
                "Dekont no: " + t.DocumentNumber,
                "Islem no: " + t.Id
            };
            var pdfs = new List<byte[]> { Pdf(lines) };
            if (!string.IsNullOrEmpty(t.ChequePnoteNumber))
                pdfs.Add(Pdf(new List<string>
                {
                    account.BankName + " - Cek/Senet Dekontu",
                    "Cek/Senet no: " + t.ChequePnoteNumber,
                    "Islem tarihi: " + t.Time.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
                    "Aciklama: " + t.Description,
                    "Tutar: " + amount
                }));
            return pdfs.ToArray();
        }

        static byte[] Pdf(List<string> lines)
        {
            var content = new StringBuilder("BT /F1 11 Tf 50 780 Td 16 TL\n");
            foreach (var line in lines) content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            content.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n")
               .Append(xref).Append("\n%%EOF\n");
            // Every character is ASCII after Escape, so string length equals byte offset.
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        // Helvetica's WinAnsi encoding lacks the Turkish letters ğ, ı, ş, İ: fold them to Latin.
        static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (var c in s ?? "")
            {
                var f = c switch
                {
                    'ç' => 'c', 'Ç' => 'C', 'ğ' => 'g', 'Ğ' => 'G', 'ı' => 'i', 'İ' => 'I',
                    'ö' => 'o', 'Ö' => 'O', 'ş' => 's', 'Ş' => 'S', 'ü' => 'u', 'Ü' => 'U', _ => c
                };
                if (f == '(' || f == ')' || f == '\\') sb.Append('\\');
                sb.Append(f < 32 || f > 126 ? '?' : f);
            }
            return sb.ToString();
        }
    }
}
