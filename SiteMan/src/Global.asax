<%@ Application Inherits="SiteMan.Global" Language="C#" %>
