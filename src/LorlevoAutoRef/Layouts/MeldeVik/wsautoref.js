// Lorlevo Document ID Extension: the client script of the settings page and its dialogs

var ws_tokens = ["COUNTER", "DAY", "MONTH", "YEAR", "DOCSETID", "DOCSETTITLE", "FOLDERNAME", "LISTNAME", "CUSTOM", "SITENAME"];
var ws_menu = null;

// the element whose id is sId inside any naming container
function ws_get(sId) {
    var aAll = document.getElementsByTagName("*");
    for (var i = 0; i < aAll.length; i++) {
        var sElementId = aAll[i].id || "";
        if (sElementId == sId || sElementId.substr(sElementId.length - sId.length - 1) == "_" + sId) return aAll[i];
    }
    return null;
}

function ws_opendialog(sUrl, iWidth, iHeight, fnDone) {
    SP.UI.ModalDialog.showModalDialog({ url: sUrl, width: iWidth, height: iHeight, dialogReturnValueCallback: fnDone });
}

// settings page: New and Edit open the edit dialog; after OK the page reloads

function ws_addnewitem(sWebUrl) {
    ws_opendialog(sWebUrl + "/_layouts/MeldeVik/wsautorefedit.aspx?ACTION=NEW", 800, 560, ws_reload);
}

function ws_edititem(iId, sWebUrl) {
    ws_opendialog(sWebUrl + "/_layouts/MeldeVik/wsautorefedit.aspx?ACTION=EDIT&ID=" + iId, 800, 560, ws_reload);
}

function ws_reload(iResult) {
    if (iResult == SP.UI.DialogResult.OK) window.location.href = window.location.href;
}

// edit dialog: the menu of a format part
function wsc_showmenu(oLink) {
    ws_closemenu();
    var oPart = oLink.parentNode.parentNode.previousSibling;
    var oRect = oLink.getBoundingClientRect();
    ws_menu = document.createElement("div");
    ws_menu.style.cssText = "position:absolute;background:#fff;border:1px solid gray;cursor:pointer;padding:2px;left:" +
        (oRect.left + document.documentElement.scrollLeft + document.body.scrollLeft) + "px;top:" +
        (oRect.bottom + document.documentElement.scrollTop + document.body.scrollTop) + "px";
    var aItems = ws_tokens.concat(["text", "empty"]);
    for (var i = 0; i < aItems.length; i++) {
        var oItem = document.createElement("div");
        oItem.innerHTML = aItems[i] == "text" ? "Text" : aItems[i] == "empty" ? "<I>Clear</I>" : aItems[i];
        oItem.onclick = ws_menuchoice(oPart, aItems[i]);
        ws_menu.appendChild(oItem);
    }
    document.body.appendChild(ws_menu);
}

function ws_menuchoice(oPart, sType) {
    return function () {
        ws_closemenu();
        if (sType == "text") oPart.innerHTML = "<INPUT type='text' style='width:40px! important' value=\"\"/>";
        else if (sType == "empty") oPart.innerHTML = "<I>Not Set</I>";
        else oPart.innerHTML = "<span style='background-color: #ffff66'>" + sType + "</span>";
        oPart.setAttribute("itemType", sType);
    };
}

function ws_closemenu() {
    if (ws_menu) ws_menu.parentNode.removeChild(ws_menu);
    ws_menu = null;
}

// edit dialog: the format from its parts, into tbFormat
function wsnum_save() {
    var sFormat = "";
    for (var i = 0; i < 8; i++) {
        var oPart = ws_get("tdNum" + i);
        var sType = oPart.getAttribute("itemType");
        if (sType == "text") sFormat += oPart.getElementsByTagName("input")[0].value;
        else if (sType != "empty") sFormat += "{{" + sType + "}}";
    }
    ws_get("tbFormat").value = sFormat;
}

function CreateScope() {
    ws_opendialog("wsURLBuilder.aspx?Action=URL", 560, 300, function (iResult, sUrl) {
        if (iResult == SP.UI.DialogResult.OK) ws_get("fldURL").value = sUrl;
    });
}

function SelectContentType() {
    ws_opendialog("wsContentBuilder.aspx", 560, 240, function (iResult, sContent) {
        if (iResult != SP.UI.DialogResult.OK) return;
        var aContent = sContent.split(";");
        ws_get("tbContentType").value = aContent[0];
        ws_get("tbContentTypeID").value = aContent[1];
    });
}

// edit dialog: the rows that Configuration for and Use for show, by the rules of AutoNumEdit.CreateChildControls
function ws_showrows() {
    var bDocID = ws_get("rbDocID").checked, bAll = ws_get("rbAllItems").checked, bInSet = ws_get("rbItemInDocSet").checked;
    var aRows = document.getElementsByTagName("tr");
    for (var i = 0; i < aRows.length; i++) {
        var bShow = null;
        switch (aRows[i].className) {
            case "trDocSetRow": bShow = bDocID; break;
            case "trFldContentType": bShow = bDocID && !bAll; break;
            case "trFldCounter": case "trFldReset": bShow = !(bDocID && bInSet); break;
        }
        if (bShow != null) aRows[i].style.display = bShow ? "" : "none";
    }
}

// each dialog closes itself with OK once the server has set tbCloseAction to CLOSE
function ws_onload() {
    var aInputs = document.getElementsByTagName("input");
    for (var i = 0; i < aInputs.length; i++) {
        var sClass = aInputs[i].parentNode.className;
        if (sClass == "rbConfigType" || sClass == "rbDocSet") aInputs[i].onclick = ws_showrows;
    }
    var oClose = ws_get("tbCloseAction");
    if (oClose && oClose.value == "CLOSE") {
        var oValue = ws_get("tbUrl") || ws_get("tbContent");
        SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, oValue ? oValue.value : null);
    }
}

if (window.addEventListener) window.addEventListener("load", ws_onload, false);
else window.attachEvent("onload", ws_onload);
