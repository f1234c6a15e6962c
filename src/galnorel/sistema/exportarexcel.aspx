<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="exportarexcel.aspx.cs" Inherits="BririRen.galnorel.sistema.exportarexcel" %>
