<%@ Page Language="C#" AutoEventWireup="true" Inherits="FrontEnd_DumpMenuInfoInDB" %>
