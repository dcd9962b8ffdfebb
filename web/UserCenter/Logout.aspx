<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Logout.aspx.cs" Inherits="Lanrotec.Box.Portal.UserCenter.Logout" %>
