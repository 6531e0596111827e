<%@ Application Codebehind="Global.asax.cs" Inherits="Brimelio.Manager.Console.Web.IxlaZa" Language="C#" %>
