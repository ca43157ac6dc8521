<%@ Page Language="C#" CodeFile="KeepSessionAlive.aspx.cs" Inherits="KeepSessionAlive" %>
