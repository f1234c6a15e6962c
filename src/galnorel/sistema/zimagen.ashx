<%@ WebHandler Language="C#" CodeBehind="zimagen.ashx.cs" Class="BririRen.galnorel.sistema.zimagen" %>
