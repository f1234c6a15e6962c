<%@ Application Codebehind="Global.asax.cs" Inherits="BririRen.Global" Language="C#" %>
