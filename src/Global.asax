<%@ Application Inherits="health.Global" Language="C#" %>
