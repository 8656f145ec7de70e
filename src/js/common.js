// Client functions that the pages register or name, shared by every page.
function SignOff() { window.location.href = '/SignIn.axd'; }
function height() { }
