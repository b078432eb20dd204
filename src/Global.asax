<%@ Application Codebehind="Global.asax.cs" Inherits="Ixralia.Api.WebApiApplication" Language="C#" %>
