<%@ Page Language="c#" AutoEventWireup="false" Inherits="health.aspx.xmfjxz" %>
