<%@ Control language="c#" Inherits="Dynamsoft.ITA.Web.UCITAGrid" AutoEventWireup="false" %>
<%@ Register TagPrefix="grid" Namespace="Dynamsoft.ITA.Framework" Assembly="Dynamsoft.ITA" %>
<div>
<asp:Label id="lblErrMessage" runat="server" ForeColor="Red" />
<grid:ITAGrid id="grdControl" runat="server" />
<asp:TextBox id="txtCurrentPageIndex" runat="server" style="display:none" />
<asp:TextBox id="txtSortExpression" runat="server" style="display:none" />
<asp:TextBox id="checkBoxValue" runat="server" style="display:none" />
<asp:TextBox id="oldcheckBoxValue" runat="server" style="display:none" />
<asp:TextBox id="Key" runat="server" style="display:none" />
<asp:TextBox id="changeColumnSeatInfo" runat="server" style="display:none" />
<asp:TextBox id="changeRowSeatInfo" runat="server" style="display:none" />
<asp:TextBox id="RadioValue" runat="server" style="display:none" />
<asp:TextBox id="DropDownListValueInGrid" runat="server" style="display:none" />
<asp:TextBox id="TextBoxValueInGrid" runat="server" style="display:none" />
</div>
