/*
 * Checks that the form opens on the login panel, that the terms link and the register button each
 * switch to their own panel, and that each back button returns to login.
 */
using Xunit;

namespace WinFormsApp1.Tests;

public class StartTests : FormTestBase
{
    [Fact]
    public void StartsOnLoginFromWhichTermsAndRegistrationOpenAndReturn()
    {
        var form = StartForm();
        Assert.True(form.panelLogin.Visible);

        TestForm.ClickLink(form.llblTerms);
        Assert.True(form.panelTermsAndConditions.Visible);
        Assert.False(form.panelLogin.Visible);
        Assert.Contains("1. DEFINITIONS", form.rtbTerms.Text);
        form.ClickOn(form.btnBackToLoginFromTerms);
        Assert.True(form.panelLogin.Visible);

        form.ClickOn(form.btnGoToRegister);
        Assert.True(form.panelRegister.Visible);
        form.ClickOn(form.btnBackToLoginFromRegister);
        Assert.True(form.panelLogin.Visible);
    }
}
