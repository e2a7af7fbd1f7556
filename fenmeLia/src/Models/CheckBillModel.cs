/*
 * Holds the data of one cheque or bill and has no behaviour. CheckBillForm lists each item by
 * CheckBillNo, SeriNo, DueDate, Amount shown as TL, and DovTutar followed by DovCinsi.
 */
using System;
using NetOpenX50;

namespace fenmeLia.Models
{
    /// <summary>
    /// A cheque or bill of the ERP (TBLMCEK, TBLMSEN, TBLBCEK, TBLBSEN), or its posting in
    /// TBLCEKSENDEK.
    /// </summary>
    public class CheckBillModel
    {
        public string CheckBillNo { get; set; }
        public string SeriNo { get; set; }
        public DateTime DueDate { get; set; }
        public double Amount { get; set; }
        public double DovTutar { get; set; }
        public string Currency { get; set; }
        public string DovCinsi { get; set; }
        public string PlasiyerCode { get; set; }
        public string ProjectCode { get; set; }
        public string MuhRefCode { get; set; }
        public string ScYeri { get; set; }
        public string ScVerilenK { get; set; }
        public string BankaKodu { get; set; }
        public string VirmanHesapKodu { get; set; }
        public string BorcCariKodu { get; set; }
        public string Description { get; set; }
        public TCekSenType CekSenType { get; set; }
    }
}
