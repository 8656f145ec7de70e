/*
 * Smoke tests against the shared stack: the reserved-word page shows rows tr1 and tr2 for types AL
 * and EM but not CL, and the ICX contracts page answers a Save postback with OK and its form
 * again.
 */
using Xunit;

[Collection("stack")]
public class SiteTests
{
    [Theory]
    [InlineData("AL", true)]
    [InlineData("EM", true)]
    [InlineData("CL", false)]
    public void TemplateReservedWordShowsRowsByType(string type, bool shown)
    {
        var page = new Browser().Get("management/frm_TemplateReservedWord.aspx?Type=" + type);
        Assert.Equal(System.Net.HttpStatusCode.OK, page.Status);
        Assert.Equal(shown, page.Has("id=\"tr1\""));
        Assert.Equal(shown, page.Has("id=\"tr2\""));
    }

    [Fact]
    public void IcxContractsSavePostsBack()
    {
        var browser = new Browser();
        var page = browser.Get("management/proicxcontracts.aspx");
        var saved = browser.Click(page, "BtnSave", "Save");
        Assert.Equal(System.Net.HttpStatusCode.OK, saved.Status);
        Assert.True(saved.Has("BtnSave"));
    }
}
