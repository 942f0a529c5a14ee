<%@ Control Language="c#" Inherits="Dynamsoft.ITA.WebControls.HistoryControl" AutoEventWireup="false" %>
<asp:Label id="ErrorMessageText" runat="server"></asp:Label>
<div id="divHistory" runat="server">
<table border="1" cellpadding="2" cellspacing="0" width="100%">
	<asp:Repeater id="Repeater_History" runat="server">
		<ItemTemplate>
			<tr>
				<td>Revision <%# DataBinder.Eval(Container.DataItem, "Rev") %>: changed by <%# System.Web.HttpUtility.HtmlEncode(System.Convert.ToString(DataBinder.Eval(Container.DataItem, "ChangedBy"))) %> at <%# DataBinder.Eval(Container.DataItem, "ChangedDate") %></td>
			</tr>
			<tr>
				<td>
					<table border="1" cellpadding="2" cellspacing="0" width="100%">
						<tr><th width="20%">Field</th><th width="40%">Old Value</th><th width="40%">New Value</th></tr>
						<asp:Repeater id="Repeater_Detail" runat="server">
							<ItemTemplate>
								<tr><td><%# DataBinder.Eval(Container.DataItem, "ChangedField") %></td><td><%# DataBinder.Eval(Container.DataItem, "OldValue") %></td><td><%# DataBinder.Eval(Container.DataItem, "NewValue") %></td></tr>
							</ItemTemplate>
						</asp:Repeater>
					</table>
				</td>
			</tr>
		</ItemTemplate>
	</asp:Repeater>
	<tr>
		<td>Created by <asp:Label id="lblCreatedBy" runat="server"></asp:Label> at <asp:Label id="lblCreatedDate" runat="server"></asp:Label></td>
	</tr>
	<tr>
		<td>
			<table border="1" cellpadding="2" cellspacing="0" width="100%">
				<tr><th width="30%">Field</th><th>Value</th></tr>
				<asp:Repeater id="Repeater_CreateDetail" runat="server">
					<ItemTemplate>
						<tr><td><%# DataBinder.Eval(Container.DataItem, "CreatedField") %></td><td><%# DataBinder.Eval(Container.DataItem, "CreateNewValue") %></td></tr>
					</ItemTemplate>
				</asp:Repeater>
			</table>
		</td>
	</tr>
</table>
</div>
