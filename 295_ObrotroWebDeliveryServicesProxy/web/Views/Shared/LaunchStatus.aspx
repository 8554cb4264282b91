<%@ Page Language="C#" Inherits="Obrotro.Web.AuthControllers.Helpers.ProxyFormsViewBase" %>
<?xml version="1.0" encoding="utf-8"?>
<launch <%= ViewData["status"] %> <%= ViewData["pollTimeout"] %> />
