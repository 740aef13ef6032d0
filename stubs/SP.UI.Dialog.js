// Stand-in for SharePoint 2010's dialog script (SP.UI.Dialog.js): only what the Lorlevo pages call.
// A dialog is an iframe over the page that opens it. Not SharePoint's script.
var SP = window.SP || {};
SP.UI = SP.UI || {};
SP.UI.DialogResult = { invalid: -1, cancel: 0, OK: 1 };
SP.UI.ModalDialog = {
    // options: url, width, height, dialogReturnValueCallback(result, value)
    showModalDialog: function (options) {
        var oBack = document.createElement("div");
        oBack.style.cssText = "position:fixed;left:0;top:0;width:100%;height:100%;background:rgba(0,0,0,0.3)";
        var oFrame = document.createElement("iframe");
        oFrame.style.cssText = "display:block;margin:20px auto;background:#fff;border:1px solid gray;width:" +
            (options.width || 600) + "px;height:" + (options.height || 400) + "px";
        oFrame.dialogReturnValueCallback = options.dialogReturnValueCallback;
        oFrame.src = options.url;
        oBack.appendChild(oFrame);
        document.body.appendChild(oBack);
    },
    // closes the dialog that shows this page, and hands result and value to its callback
    commonModalDialogClose: function (result, value) {
        var oFrame = window.frameElement;
        if (!oFrame) return;
        var fnCallback = oFrame.dialogReturnValueCallback;
        if (fnCallback) fnCallback(result, value);
        oFrame.parentNode.parentNode.removeChild(oFrame.parentNode);
    }
};
