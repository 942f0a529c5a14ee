// Client script of the list grid (Framework/ITAGrid.cs): paging, sorting, and the writers of the
// hidden boxes the server reads back (checkBoxValue, RadioValue, TextBoxValueInGrid,
// DropDownListValueInGrid, changeRowSeatInfo, changeColumnSeatInfo).

// The hidden box named name that belongs to the grid holding el: the nearest enclosing element
// that holds an input whose id is name or ends with "_" + name (a grid inside a user control).
function gridBox(el, name) {
	for (var p = el; p; p = p.parentNode) {
		if (!p.getElementsByTagName) continue;
		var inputs = p.getElementsByTagName("input");
		for (var i = 0; i < inputs.length; i++) {
			var id = inputs[i].id || "";
			if (id == name || id.substr(id.length - name.length - 1) == "_" + name) return inputs[i];
		}
	}
	return document.getElementById(name);
}

function gridForm(el) {
	return (el && el.form) || document.forms[0];
}

function gridSubmit(el) {
	if (window.event && window.event.preventDefault) window.event.preventDefault();
	gridForm(el).submit();
	return false;
}

function gridRow(el) {
	while (el && el.tagName != "TR") el = el.parentNode;
	return el;
}

function gridSource() {
	return window.event ? (window.event.target || window.event.srcElement) : null;
}

// Paging: the server reads the page number (1-based) from txtCurrentPageIndex.
function changepage111(el, page) {
	gridBox(el, "txtCurrentPageIndex").value = page;
	return gridSubmit(el);
}

// Shows the previous (dir 0) or next (dir 1) group of eight page links.
function changepage222(el, dir, group) {
	if (window.event && window.event.preventDefault) window.event.preventDefault();
	var tr = gridRow(el);
	var other = tr;
	do { other = dir == 0 ? other.previousSibling : other.nextSibling; } while (other && other.tagName != "TR");
	if (other) {
		tr.style.display = "none";
		other.style.display = "";
	}
	return false;
}

function checkvalue(current, box, total) {
	var n = parseInt(box.value, 10);
	if (isNaN(n) || n < 1 || n > total) box.value = current;
}

function changepage(el, total) {
	var box = document.getElementById("pagenum");
	var n = box ? parseInt(box.value, 10) : NaN;
	if (isNaN(n) || n < 1 || n > total) return false;
	return changepage111(el, n);
}

// Sorting: the server reads "column,ASC|DESC" (or ASCBYNUM|DESCBYNUM for numbers) from the sort
// box. A click on the sorted column turns its order round, on another column sorts it ascending.
function TDclick(td, column, byNum, sortControlId) {
	var box = gridBox(td, sortControlId || "txtSortExpression");
	var parts = box.value.split(",");
	var asc = byNum == "1" ? "ASCBYNUM" : "ASC";
	var desc = byNum == "1" ? "DESCBYNUM" : "DESC";
	if (parts[0] == column && parts[1] == asc) box.value = column + "," + desc;
	else box.value = column + "," + asc;
	return gridSubmit(td);
}

// Row look and column resizing: nothing the server reads.
function showimg(td, n) {}
function hiddenimg(td, n) {}
function MouseDownToResize(td) {}
function MouseMoveToResize(td) {}
function MouseUpToResize(td) {}
function moveChangeRowColor(tr) {}
function clickChangeRowColor(tr) {}
function dblRow(tr, readOnly) {}
function AddItem(button) {}

// checkBoxValue holds "key|true,key|false,..." one entry a row; buttonId (when given) is the
// hidden button that posts the change back.
function changeCheck(box, row, buttonId) {
	var hidden = gridBox(box, "checkBoxValue");
	var list = hidden.value.split(",");
	var key = list[row].split("|")[0];
	list[row] = key + "|" + (box.checked ? "true" : "false");
	hidden.value = list.join(",");
	if (buttonId) {
		var button = gridBox(box, buttonId);
		if (button) button.click();
	}
}

// RadioValue holds one "#"-separated group a row, each "keycolumn|true,keycolumn|false,...":
// the clicked radio becomes the row's only checked one.
function changeRadioChecked(radio, row, parentId, value) {
	var hidden = gridBox(radio, "RadioValue");
	var rows = hidden.value.split("#");
	var entries = rows[row].split(",");
	for (var i = 0; i < entries.length; i++) {
		var key = entries[i].split("|")[0];
		entries[i] = key + "|" + (key == String(value) ? "true" : "false");
	}
	rows[row] = entries.join(",");
	hidden.value = rows.join("#");
	var radios = gridRow(radio).getElementsByTagName("input");
	for (var j = 0; j < radios.length; j++) {
		if (radios[j].type == "radio") radios[j].checked = radios[j] == radio;
	}
}

// TextBoxValueInGrid holds "column*key~value,..." one entry a text box.
function changeTextBox(input, key, column, parentId) {
	var hidden = gridBox(input, "TextBoxValueInGrid");
	var prefix = column + "*" + key + "~";
	var list = hidden.value.split(",");
	for (var i = 0; i < list.length; i++) {
		if (list[i].substr(0, prefix.length) == prefix) list[i] = prefix + input.value;
	}
	hidden.value = list.join(",");
}

// DropDownListValueInGrid holds "key|value,..." one entry a row.
function changeDropDownListValue(select, row) {
	var hidden = gridBox(select, "DropDownListValueInGrid");
	var list = hidden.value.split(",");
	list[row] = list[row].split("|")[0] + "|" + select.value;
	hidden.value = list.join(",");
}

// Moves row down (dir 0) or up (dir 1): writes "row,dir" to changeRowSeatInfo and posts.
function changeRowSeat(row, dir) {
	var el = gridSource();
	var hidden = gridBox(el || document.body, "changeRowSeatInfo");
	if (hidden) hidden.value = row + "," + dir;
	return gridSubmit(el);
}

// Moves a column left (0), right (1) or removes it (2): writes "column,action" to
// changeColumnSeatInfo and posts.
function changeColunmSeat(column, action) {
	var el = gridSource();
	var hidden = gridBox(el || document.body, "changeColumnSeatInfo");
	if (hidden) hidden.value = column + "," + action;
	return gridSubmit(el);
}
