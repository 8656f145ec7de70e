using System;
using System.Data;

/// <summary>Holding value of an NSDL beneficiary account (Trans_NsdlHolding).</summary>
public class clsNsdlHolding
{
    /// <summary>The date of the holding last valued ("dd MMM yyyy"); null when there is none.</summary>
    public string HoldingDate;

    /// <summary>Sum of quantity * closing rate over the account's latest holding date.</summary>
    public double ShowNsdlHoldingValueTotal(string benAccountId)
    {
        DataRow row = new DBEngine(null).Query(@"select coalesce(sum(NsdlHolding_Quantity*NsdlHolding_ClosingRate),0), max(NsdlHolding_HoldingDate)
            from Trans_NsdlHolding where NsdlHolding_BenAccountID=@p0 and NsdlHolding_HoldingDate=
            (select max(NsdlHolding_HoldingDate) from Trans_NsdlHolding where NsdlHolding_BenAccountID=@p0)", benAccountId).Rows[0];
        HoldingDate = row[1] == DBNull.Value ? null : Convert.ToDateTime(row[1]).ToString("dd MMM yyyy");
        return Convert.ToDouble(row[0]);
    }
}
