<%@ Application Codebehind="Global.asax.cs" Inherits="MiroRio.MvcApplication" Language="C#" %>
