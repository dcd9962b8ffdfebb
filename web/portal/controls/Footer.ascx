<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Footer.ascx.cs" Inherits="Lanrotec.Box.Portal.portal.controls.Footer" %>
<hr />
<div class="footer">Lanrotec Box</div>
