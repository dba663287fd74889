<%@ Application Codebehind="Global.asax.cs" Inherits="Mobcom.Global" Language="C#" %>
