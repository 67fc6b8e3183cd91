<%@ Page Language="C#" AutoEventWireup="false" Inherits="SiteMan.Logout" %>
