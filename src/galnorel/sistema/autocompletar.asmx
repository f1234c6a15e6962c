<%@ WebService Language="C#" CodeBehind="autocompletar.asmx.cs" Class="BririRen.galnorel.sistema.autocompletar" %>
