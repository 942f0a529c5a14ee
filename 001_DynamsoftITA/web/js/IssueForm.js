// Client library of the issue form (Issue/IssueCreate.aspx, Issue/IssueEdit.aspx).
// The server writes the form's controls (FormLayoutControlsPopulate.GetEditIssueForm, ids
// _ITA_Field_<id>), a data island with every field of the issue (Analyze, <xml id="ITA_RootNode">)
// and the script that calls this library: _ITA_Function_OnInit() with the field, workflow and rule
// script (Analyze.GetFormScript, UISupport/Rule_*.cs), and OnSubmit(), which sends the XML read by
// Business/IssueParseXml.cs to UserControls/AjaxFunctions.aspx (FormLayoutControlsPopulate).
//
// Each field object keeps its value (m_objCurrentValue) and its rule flags. InitRules sets the
// flags the field always has; the state field's OnTransition restores and saves the flags of the
// fields its transitions touch; OnWhen adds the flags of the When/WhenNot rules on top of those,
// and CompleteRules shows the result in the field's control.

var aryFieldArray = new Array();
var ITA_ConstValue_CurrentUser = "";
var ITA_ConstValue_DateFormat = "";
var ITA_ConstValue_DateTimeFormat = "";
var ITA_ConstValue_TimeZone = "0";
var ITA_ConstValue_IssueRev = "";
// EnumServerDefaultType
var ITA_ConstValue_ServerDefaultClock = 71;
var ITA_ConstValue_ServerDefaultCurrentUser = 72;

var _ITA_FieldPrefix = "_ITA_Field_";
var _ITA_AjaxPageUrl = "../UserControls/AjaxFunctions.aspx";
var _ITA_htFields = new Object();
var _ITA_iPendingRequests = 0;

// EnumFieldDataType
var _ITA_DataType_DateTime = 4;
var _ITA_DataType_Date = 5;
var _ITA_DataType_HTML = 6;

//------------------------------------------------------------------ strings
// Values travel as base64 of their UTF-8 bytes (Common.EncodeValueInXml / DecodeValueInXml).
function _ITA_Function_EncodeXmlString(strValue)
{
	if (strValue == null || strValue === "") return "";
	return btoa(unescape(encodeURIComponent(String(strValue))));
}

function _ITA_Function_DecodeXmlString(strValue)
{
	if (strValue == null || strValue === "") return "";
	return decodeURIComponent(escape(atob(String(strValue).replace(/\s/g, ""))));
}

// Formats a date with the .NET format strings the system options offer (yyyy MMM MM M dd d HH H
// hh h mm ss tt).
function _ITA_Function_FormatDate(dtDate, strFormat)
{
	var aryMonths = ["Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"];
	function Pad(i) { return (i < 10 ? "0" : "") + i; }
	var iHour = dtDate.getUTCHours();
	return strFormat.replace(/yyyy|MMM|MM|M|dd|d|HH|H|hh|h|mm|ss|tt/g, function(strToken)
	{
		switch (strToken)
		{
			case "yyyy": return dtDate.getUTCFullYear();
			case "MMM": return aryMonths[dtDate.getUTCMonth()];
			case "MM": return Pad(dtDate.getUTCMonth() + 1);
			case "M": return dtDate.getUTCMonth() + 1;
			case "dd": return Pad(dtDate.getUTCDate());
			case "d": return dtDate.getUTCDate();
			case "HH": return Pad(iHour);
			case "H": return iHour;
			case "hh": return Pad(iHour % 12 == 0 ? 12 : iHour % 12);
			case "h": return iHour % 12 == 0 ? 12 : iHour % 12;
			case "mm": return Pad(dtDate.getUTCMinutes());
			case "ss": return Pad(dtDate.getUTCSeconds());
			case "tt": return iHour < 12 ? "AM" : "PM";
		}
	});
}

// The current time in the system's time zone, written for a field of the given data type.
function _ITA_Function_GetClockValue(iDataType)
{
	var dtNow = new Date(new Date().getTime() + parseFloat(ITA_ConstValue_TimeZone || "0") * 3600000);
	return _ITA_Function_FormatDate(dtNow, iDataType == _ITA_DataType_Date ? ITA_ConstValue_DateFormat : ITA_ConstValue_DateTimeFormat);
}

//------------------------------------------------------------------ field object
function _ITA_Function_NewFlags()
{
	return { isRequired: false, isReadOnly: false, isEmpty: false, iServerDefault: 0, iAllowedValueRuleId: null };
}

function _ITA_Function_CopyFlags(objFlags)
{
	return { isRequired: objFlags.isRequired, isReadOnly: objFlags.isReadOnly, isEmpty: objFlags.isEmpty,
		iServerDefault: objFlags.iServerDefault, iAllowedValueRuleId: objFlags.iAllowedValueRuleId };
}

function _ITA_Field(iFieldId)
{
	this.m_iFieldId = iFieldId;
	this.m_strFieldName = "";
	this.m_iDataType = 1;
	this.m_isSystemField = false;
	this.m_objControl = document.getElementById(_ITA_FieldPrefix + iFieldId);
	this.m_objNameDiv = document.getElementById("_ITA_DIV_FieldName_" + iFieldId);
	this.m_strNameHtml = this.m_objNameDiv ? this.m_objNameDiv.innerHTML : "";
	this.m_objCurrentValue = "";
	this.m_aryAllowedValues = new Array();
	this.m_iLoadedRuleId = null;
	this.m_iRequestedRuleId = null;
	this.m_isStateField = false;
	this.m_aryListeners = new Array();
	this.m_objFlags = _ITA_Function_NewFlags();
	this.m_objFlagsBeforeTransition = _ITA_Function_NewFlags();
	this.m_objFlagsAfterTransition = _ITA_Function_NewFlags();
}

// Replaced by the generated script where the field has rules or is the state field.
_ITA_Field.prototype.InitRules = function() {};
_ITA_Field.prototype.OnWhen = function() {};
_ITA_Field.prototype.OnTransition = function() {};

_ITA_Field.prototype.AddEventListener = function(strEventName, objListener)
{
	if (strEventName == "OnChange") this.m_aryListeners.push(objListener);
};

// The fields whose When rules look at this field apply them again...
_ITA_Field.prototype.OnChange = function()
{
	for (var i = 0; i < this.m_aryListeners.length; i++) this.m_aryListeners[i].OnWhen();
};

// ...and show the result.
_ITA_Field.prototype.RefreshRelatedFieldsWhenChange = function()
{
	for (var i = 0; i < this.m_aryListeners.length; i++) this.m_aryListeners[i].CompleteRules();
};

_ITA_Field.prototype.SetStateField = function() { this.m_isStateField = true; };
_ITA_Field.prototype.SetRequired = function() { this.m_objFlags.isRequired = true; };
_ITA_Field.prototype.SetReadOnly = function() { this.m_objFlags.isReadOnly = true; };
_ITA_Field.prototype.SetEmpty = function() { this.m_objFlags.isEmpty = true; };
_ITA_Field.prototype.SetServerDefault = function(iType) { this.m_objFlags.iServerDefault = iType; };
_ITA_Field.prototype.SetAllowedValueRuleId = function(iRuleId, isFromWhen) { this.m_objFlags.iAllowedValueRuleId = iRuleId; };
_ITA_Field.prototype.RestoreFlagsToBeforeTransition = function() { this.m_objFlags = _ITA_Function_CopyFlags(this.m_objFlagsBeforeTransition); };
_ITA_Field.prototype.SaveFlagsAfterTransition = function() { this.m_objFlagsAfterTransition = _ITA_Function_CopyFlags(this.m_objFlags); };

_ITA_Field.prototype.IsEqual = function(strValue) { return this.m_objCurrentValue == strValue; };
_ITA_Field.prototype.IsNotEqual = function(strValue) { return this.m_objCurrentValue != strValue; };

_ITA_Field.prototype.UpdateValueNow = function(objValue)
{
	this.m_objCurrentValue = (objValue == null) ? "" : String(objValue);
	this.WriteControl();
};
_ITA_Field.prototype.SetValue = function(objValue) { this.UpdateValueNow(objValue); };
_ITA_Field.prototype.SetValueFromField = function(objField) { this.UpdateValueNow(objField.m_objCurrentValue); };
_ITA_Field.prototype.SetValueFromClock = function() { this.UpdateValueNow(_ITA_Function_GetClockValue(this.m_iDataType)); };
_ITA_Field.prototype.SetValueFromCurrentUser = function() { this.UpdateValueNow(ITA_ConstValue_CurrentUser); };
// A default fills an empty field only.
_ITA_Field.prototype.SetDefaultValue = function(objValue) { if (this.m_objCurrentValue === "") this.UpdateValueNow(objValue); };
_ITA_Field.prototype.SetDefaultValueFromClock = function() { this.SetDefaultValue(_ITA_Function_GetClockValue(this.m_iDataType)); };
_ITA_Field.prototype.SetDefaultValueFromCurrentUser = function() { this.SetDefaultValue(ITA_ConstValue_CurrentUser); };

_ITA_Field.prototype.IsLocked = function()
{
	return this.m_isSystemField || this.m_objFlags.isReadOnly || this.m_objFlags.isEmpty || this.m_objFlags.iServerDefault != 0;
};

// The editor page of a rich-text field (UserControls/FCKeditor/editor/fckeditor.html) in its frame.
_ITA_Field.prototype.GetEditorTextArea = function()
{
	try
	{
		var objFrame = document.getElementById("objITADP_" + this.m_iFieldId).getElementsByTagName("iframe")[0];
		return objFrame.contentWindow.document.getElementById("txtEditor");
	}
	catch (e)
	{
		return null;
	}
};

_ITA_Field.prototype.WriteControl = function()
{
	var objControl = this.m_objControl;
	if (objControl == null) return;
	var strValue = this.m_objCurrentValue;
	if (objControl.tagName == "SELECT")
	{
		var aryValues = this.m_isStateField ? this.m_aryAllowedValues.slice(0) : [""].concat(this.m_aryAllowedValues);
		if (strValue !== "" && aryValues.indexOf(strValue) < 0) aryValues.push(strValue);
		objControl.options.length = 0;
		for (var i = 0; i < aryValues.length; i++) objControl.options[i] = new Option(aryValues[i], aryValues[i]);
		objControl.value = strValue;
	}
	else
	{
		objControl.value = strValue;
		if (this.m_iDataType == _ITA_DataType_HTML)
		{
			var objTextArea = this.GetEditorTextArea();
			if (objTextArea) objTextArea.value = strValue;
		}
	}
};

_ITA_Field.prototype.ReadControl = function()
{
	if (this.m_objControl != null && !this.IsLocked()) this.m_objCurrentValue = this.m_objControl.value;
};

// Shows the rules now in force: empties the field, fetches the values its allowed-value rule
// allows, and locks the control. Text typed but not yet committed by a change event is kept.
_ITA_Field.prototype.CompleteRules = function()
{
	if (this.m_objControl == null) return;
	this.ReadControl();
	if (this.m_objFlags.isEmpty) this.m_objCurrentValue = "";
	if (this.m_objControl.tagName == "SELECT" && !this.m_isStateField)
	{
		var iRuleId = this.m_objFlags.iAllowedValueRuleId;
		if (iRuleId == null || iRuleId <= 0)
		{
			this.m_aryAllowedValues = new Array();
			this.m_iLoadedRuleId = this.m_iRequestedRuleId = iRuleId;
		}
		else if (iRuleId != this.m_iRequestedRuleId)
		{
			_ITA_Function_LoadAllowedValues(this, iRuleId);
		}
	}
	this.WriteControl();
	this.m_objControl.disabled = this.IsLocked();
	if (this.m_iDataType == _ITA_DataType_HTML)
	{
		var objTextArea = this.GetEditorTextArea();
		if (objTextArea) objTextArea.readOnly = this.IsLocked();
	}
};

function _ITA_Function_LoadAllowedValues(objField, iRuleId)
{
	objField.m_iRequestedRuleId = iRuleId;
	_ITA_Function_AjaxPOST(_ITA_AjaxPageUrl, "ITA_AjaxMethod=GetAllowedValues&RuleId=" + iRuleId,
		function(objRequest, arySubmit, isSuccess, strErrorMsg)
		{
			if (objField.m_iRequestedRuleId != iRuleId) return;
			var objXml = isSuccess ? objRequest.responseXML : null;
			if (objXml == null || objXml.documentElement == null || objXml.documentElement.nodeName != "ITARoot")
			{
				_ITA_Function_ShowError(isSuccess ? objRequest.responseText : strErrorMsg);
				return;
			}
			var aryNodes = objXml.getElementsByTagName("Value");
			var aryValues = new Array();
			for (var i = 0; i < aryNodes.length; i++) aryValues.push(_ITA_Function_DecodeXmlString(aryNodes[i].textContent));
			objField.m_aryAllowedValues = aryValues;
			objField.m_iLoadedRuleId = iRuleId;
			objField.WriteControl();
		}, []);
}

//------------------------------------------------------------------ the form
// Makes a field object for every field of the data island and fills its control.
function _ITA_Function_LoadAllFields()
{
	var objIsland = document.getElementById("ITA_RootNode");
	var objDoc = new DOMParser().parseFromString(objIsland.textContent.replace(/^\s+|\s+$/g, ""), "text/xml");
	var aryNodes = objDoc.getElementsByTagName("Field");
	for (var i = 0; i < aryNodes.length; i++)
	{
		var objNode = aryNodes[i];
		var objField = new _ITA_Field(parseInt(objNode.getAttribute("id"), 10));
		objField.m_strFieldName = _ITA_Function_DecodeXmlString(_ITA_Function_GetChildText(objNode, "FieldName"));
		objField.m_iDataType = parseInt(_ITA_Function_GetChildText(objNode, "DataType"), 10);
		objField.m_isSystemField = _ITA_Function_GetChildText(objNode, "SystemField") == "True";
		objField.UpdateValueNow(_ITA_Function_DecodeXmlString(_ITA_Function_GetChildText(objNode, "Value")));
		aryFieldArray.push(objField);
		_ITA_htFields[objField.m_iFieldId] = objField;
	}
}

function _ITA_Function_GetChildText(objNode, strName)
{
	var aryChildren = objNode.getElementsByTagName(strName);
	return aryChildren.length > 0 ? aryChildren[0].textContent : "";
}

// A field of the issue type that the data island leaves out (the comment field) still gets an
// object, so that rules naming it run; it is neither shown nor sent.
function _ITA_Function_GetFieldObjectById(iFieldId)
{
	var objField = _ITA_htFields[iFieldId];
	if (objField == null)
	{
		objField = new _ITA_Field(iFieldId);
		objField.m_objControl = null;
		_ITA_htFields[iFieldId] = objField;
	}
	return objField;
}

function _ITA_Function_GetFieldObjectByClientId(strClientId)
{
	return _ITA_Function_GetFieldObjectById(parseInt(strClientId.substring(_ITA_FieldPrefix.length), 10));
}

// Runs every field's own rules, then the state field's transition (which applies the When rules
// of every field), and shows the result.
function _ITA_Function_InitAllFields(objStateField)
{
	for (var i = 0; i < aryFieldArray.length; i++)
	{
		var objField = aryFieldArray[i];
		objField.m_objFlags = _ITA_Function_NewFlags();
		objField.InitRules();
		objField.m_objFlagsBeforeTransition = _ITA_Function_CopyFlags(objField.m_objFlags);
		objField.m_objFlagsAfterTransition = _ITA_Function_CopyFlags(objField.m_objFlags);
		_ITA_Function_WrapOnWhen(objField);
	}
	objStateField.OnTransition();
	_ITA_Function_RefreshForm(null);
	_ITA_Function_CheckAllFieldsWhenChange();
}

// When rules apply on top of the flags the field has after the transition, not on top of the
// last ones.
function _ITA_Function_WrapOnWhen(objField)
{
	var fnOnWhen = objField.OnWhen;
	objField.OnWhen = function()
	{
		this.m_objFlags = _ITA_Function_CopyFlags(this.m_objFlagsAfterTransition);
		fnOnWhen.call(this);
	};
}

// Date fields are typed in the system's date format.
function _ITA_Function_InitDatePicker(strTableName, isHasTime, isEnabled, fnOnChange)
{
	var objTable = document.getElementById(strTableName);
	var objInput = objTable ? objTable.getElementsByTagName("input")[0] : null;
	if (objInput) objInput.placeholder = isHasTime ? ITA_ConstValue_DateTimeFormat : ITA_ConstValue_DateFormat;
}

function _ITA_Function_UpdateEventControlValue(objEventControl)
{
	_ITA_Function_GetFieldObjectByClientId(objEventControl.id).ReadControl();
	return objEventControl;
}

function _ITA_Function_RefreshForm(objEventControl)
{
	for (var i = 0; i < aryFieldArray.length; i++) aryFieldArray[i].CompleteRules();
}

// Marks the names of the fields that are required now.
function _ITA_Function_CheckAllFieldsWhenChange()
{
	for (var i = 0; i < aryFieldArray.length; i++)
	{
		var objField = aryFieldArray[i];
		if (objField.m_objNameDiv) objField.m_objNameDiv.innerHTML = (_ITA_Function_IsRequired(objField) ? "* " : "") + objField.m_strNameHtml;
	}
}

function _ITA_Function_IsRequired(objField)
{
	var objFlags = objField.m_objFlags;
	return objFlags.isRequired && !objFlags.isEmpty && objFlags.iServerDefault == 0;
}

// Buttons stay disabled while allowed values are being fetched.
function _ITA_Function_WaitForReady(btnTop, btnBottom)
{
	var isReady = (_ITA_iPendingRequests == 0);
	if (btnTop) btnTop.disabled = !isReady;
	if (btnBottom) btnBottom.disabled = !isReady;
	if (!isReady) window.setTimeout(function() { _ITA_Function_WaitForReady(btnTop, btnBottom); }, 100);
}

function _ITA_Function_CheckReadyWhenSubmit()
{
	if (_ITA_iPendingRequests > 0)
	{
		_ITA_Function_ShowError("The form is still loading. Please try again in a moment.");
		return false;
	}
	return true;
}

function _ITA_Function_CheckAllFieldsWhenSubmit()
{
	var aryMissing = new Array();
	for (var i = 0; i < aryFieldArray.length; i++)
	{
		var objField = aryFieldArray[i];
		objField.ReadControl();
		if (_ITA_Function_IsRequired(objField) && objField.m_objCurrentValue.replace(/^\s+|\s+$/g, "") === "")
		{
			aryMissing.push(objField.m_strFieldName);
		}
	}
	if (aryMissing.length > 0)
	{
		_ITA_Function_ShowError("Please fill in the required fields: " + aryMissing.join(", "));
		return false;
	}
	_ITA_Function_ShowError("");
	return true;
}

function _ITA_Function_ShowError(strMessage)
{
	var objDiv = document.getElementById("_ITA_DIV_FieldErrorMessage");
	if (objDiv) objDiv.textContent = strMessage;
}

// <Fields><Field id="n"><DataType/>[<Empty/>][<Required/>][<ReadOnly/>][<ServerDefault type="n"/>]<Value/></Field>...</Fields>
// for every field the user may set (IssueField.cs).
function _ITA_Function_GetAllFieldsInXML()
{
	var strXml = "<Fields>";
	for (var i = 0; i < aryFieldArray.length; i++)
	{
		var objField = aryFieldArray[i];
		if (objField.m_isSystemField) continue;
		var objFlags = objField.m_objFlags;
		strXml += "<Field id=\"" + objField.m_iFieldId + "\">";
		strXml += "<DataType>" + objField.m_iDataType + "</DataType>";
		if (objFlags.isEmpty) strXml += "<Empty/>";
		if (objFlags.isRequired) strXml += "<Required/>";
		if (objFlags.isReadOnly) strXml += "<ReadOnly/>";
		if (objFlags.iServerDefault != 0) strXml += "<ServerDefault type=\"" + objFlags.iServerDefault + "\"/>";
		strXml += "<Value>" + _ITA_Function_EncodeXmlString(objField.m_objCurrentValue) + "</Value>";
		strXml += "</Field>";
	}
	return strXml + "</Fields>";
}

// Posts a form body; fnCallback(request, arySubmit, isSuccess, errorMessage) runs when the answer
// is in. The message is for an answer that can't be used.
function _ITA_Function_AjaxPOST(strUrl, strBody, fnCallback, arySubmit)
{
	var objRequest = new XMLHttpRequest();
	objRequest.open("POST", strUrl, true);
	objRequest.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
	objRequest.onreadystatechange = function()
	{
		if (objRequest.readyState != 4) return;
		_ITA_iPendingRequests--;
		var isSuccess = (objRequest.status == 200);
		fnCallback(objRequest, arySubmit, isSuccess,
			isSuccess ? "Error: the server's answer could not be read." : "Error: the server answered " + objRequest.status + " " + objRequest.statusText + ".");
	};
	_ITA_iPendingRequests++;
	objRequest.send(strBody);
}
