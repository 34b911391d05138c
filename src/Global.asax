<%@ Application Codebehind="global.asax.cs" Inherits="cottrent.Global" %>
