using System;
using System.Data;

/// <summary>Holding value of a CDSL beneficial owner (BO ID) (Trans_CdslHolding).</summary>
public class clsCdslHolding
{
    /// <summary>The date of the holding last valued ("dd MMM yyyy"); null when there is none.</summary>
    public string HoldingDate;

    /// <summary>Sum of quantity * closing rate over the account's latest holding date.</summary>
    public double ShowCdslHoldingValueTotalNew(string boid)
    {
        DataRow row = new DBEngine(null).Query(@"select coalesce(sum(CdslHolding_Quantity*CdslHolding_ClosingRate),0), max(CdslHolding_HoldingDate)
            from Trans_CdslHolding where CdslHolding_BOID=@p0 and CdslHolding_HoldingDate=
            (select max(CdslHolding_HoldingDate) from Trans_CdslHolding where CdslHolding_BOID=@p0)", boid).Rows[0];
        HoldingDate = row[1] == DBNull.Value ? null : Convert.ToDateTime(row[1]).ToString("dd MMM yyyy");
        return Convert.ToDouble(row[0]);
    }
}
