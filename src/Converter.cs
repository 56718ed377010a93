/*
 * Turns decimals and date strings into display text, each method using the shared en-US culture
 * field so separators and month names stay the same whatever culture the server runs under.
 */
using System;
using System.Globalization;

public class Converter
{
    private static readonly CultureInfo us = CultureInfo.GetCultureInfo("en-US");

    // edit format of the date boxes (day first)
    public string GetDateFormat(string which)
    {
        return "dd-MM-yyyy";
    }

    public string formatmoneyinUs(decimal value)
    {
        return value.ToString("#,##0.00", us);
    }

    // "12/13/2026 12:00:00 AM" -> "13-Dec-2026"
    public string ArrangeDate2(string date)
    {
        return Convert.ToDateTime(date, us).ToString("dd-MMM-yyyy", us);
    }

    public string getFormattedvalueWithounDecimalPlaceOriginalSign(decimal value)
    {
        return value.ToString("#,##0", us);
    }

    public string getFormattedvaluecheckorginaldecimaltwoorfour(decimal value)
    {
        // Two decimals when rounding to two loses nothing, else four: 1.5 gives "1.50" and 1.23456
        // gives "1.2346".
        return value.ToString(Math.Round(value, 2) == value ? "#,##0.00" : "#,##0.0000", us);
    }
}
