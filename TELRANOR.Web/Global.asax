<%@ Application Codebehind="Global.asax.cs" Inherits="TELRANOR.Web.MvcApplication" Language="C#" %>
