// Shared client script of the back-office pages.
function $id(i) { return document.getElementById(i); }
function SignOff() { window.location = '../Login.aspx'; }
function height() { }

// Picker: lines "text|id" from ListHandler.ashx shown under the box.
var ajax_box;
function ajax_showOptions(obj, listName, evt, param) {
    var k = evt ? evt.keyCode : 0;
    if (k == 9 || k == 13 || k == 27) { if (k == 27 && ajax_box) ajax_box.style.display = 'none'; return; }
    var q = obj.value, h = $id(obj.id + '_hidden');
    if (h) h.value = '';
    if (q == '') { if (ajax_box) ajax_box.style.display = 'none'; return; }
    var e = encodeURIComponent;
    var url = 'ListHandler.ashx?' + (listName.indexOf('AjaxQuery~') == 0 ? 'query=' + e(listName.substr(10))
        : 'list=' + e(listName) + '&param=' + e(param || '')) + '&q=' + e(q);
    var x = new XMLHttpRequest();
    x.open('GET', url, true);
    x.onreadystatechange = function () {
        if (x.readyState == 4 && x.status == 200 && obj.value == q) ajax_list(obj, x.responseText);
    };
    x.send();
}
function CallList(obj, listName, evt) { ajax_showOptions(obj, listName, evt, ''); }
function ajax_list(obj, text) {
    if (!ajax_box) {
        ajax_box = document.createElement('div');
        ajax_box.id = 'ajax_listOfOptions';
        ajax_box.style.cssText = 'position:absolute;background:#fff;border:1px solid #888;z-index:99;min-width:150px';
        document.body.appendChild(ajax_box);
        document.addEventListener('click', function () { ajax_box.style.display = 'none'; });
    }
    var r = obj.getBoundingClientRect(), lines = text.split('\n'), n = 0;
    ajax_box.style.left = (r.left + window.pageXOffset) + 'px';
    ajax_box.style.top = (r.bottom + window.pageYOffset) + 'px';
    ajax_box.innerHTML = '';
    for (var i = 0; i < lines.length; i++) {
        var p = lines[i].replace('\r', '').split('|');
        if (p.length < 2) continue;
        var d = document.createElement('div');
        d.textContent = p[0];
        d.style.cssText = 'cursor:pointer;padding:1px 4px';
        d.onmousedown = (function (t, v) { return function () { ajax_pick(obj, t, v); }; })(p[0], p[1]);
        ajax_box.appendChild(d);
        n++;
    }
    ajax_box.style.display = n ? 'block' : 'none';
}
function ajax_pick(obj, text, id) {
    ajax_box.style.display = 'none';
    var l = $id('lstSlection');
    if (l && obj.id == 'txtSelectionID') {
        l.options.add(new Option(text.replace(/[,;~]/g, ' '), id));
        obj.value = '';
        return;
    }
    obj.value = text;
    var h = $id(obj.id + '_hidden');
    if (h) h.value = id;
}

// Selection lists: the type in cmbsearchOption, picks in lstSlection, "done" sends Type~id;name,...
var AjaxQuery = '', SelLists = {
    Clients: ['ShowClientFORMarginStocks', 'Clients'], ScripsExchange: ['Scrips'], Branch: ['Branch'],
    TerminalId: ['TerminalId'], CTCLId: ['CTCLId'], OrdernoCriteria: ['OrderNo'],
    TerminalIdCriteria: ['TerminalId'], CTCLIdCriteria: ['CTCLId'], CliCustomerucc: ['UCC']
};
function SelShow(type) {
    $id('cmbsearchOption').value = type;
    $id('lstSlection').options.length = 0;
    $id('divSelection').style.display = 'block';
    $id('txtSelectionID').focus();
}
function SelKey(obj, evt) {
    var t = $id('cmbsearchOption').value;
    if (AjaxQuery) ajax_showOptions(obj, 'AjaxQuery~' + AjaxQuery, evt);
    else if (t == 'Group') ajax_showOptions(obj, 'ShowClientFORMarginStocks', evt, 'Group~' + $id('ddlgrouptype').value);
    else ajax_showOptions(obj, SelLists[t][0], evt, SelLists[t][1]);
}
function SelRemove() {
    var l = $id('lstSlection');
    if (l.selectedIndex >= 0) l.remove(l.selectedIndex);
}
function SelDone() {
    var l = $id('lstSlection'), a = [];
    for (var i = 0; i < l.options.length; i++) a.push(l.options[i].value + ';' + l.options[i].text);
    if (a.length) CallServer($id('cmbsearchOption').value + '~' + a.join(','), '');
    l.options.length = 0;
    $id('divSelection').style.display = 'none';
}
// Answer of CallServer: "Type~ids" into HiddenField_<Type> (or HiddenMap[Type]); "AjaxQuery~q" starts the list.
var HiddenMap = {};
function ReceiveServerData(rValue) {
    var i = rValue.indexOf('~'), t = rValue.substr(0, i), v = rValue.substr(i + 1);
    if (t == 'AjaxQuery') {
        if (v == '') { Validate(3); return; }
        AjaxQuery = v;
        $id('lstSlection').options.length = 0;
        $id('divSelection').style.display = 'block';
        return;
    }
    var h = $id(HiddenMap[t] || 'HiddenField_' + t);
    if (h) h.value = v;
}
