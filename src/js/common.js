// Client functions that the pages register or name, shared by every page.
function SignOff() { window.location.href = '/SignIn.axd'; }
function height() { }

// Type-ahead lookup lists (onkeyup of a text box). From two letters on, the box asks /Lookup.ashx for
// the named list and shows the rows under it; a chosen row puts its text in the box and hands its value
// to set(box, value, text), which by default fills the box's <id>_hidden partner. Typing clears that
// value; "No Record Found" leaves box and value empty, so the pages' own checks refuse it.
function lookup(box, list, e, arg, set) {
    var key = e ? e.keyCode : 0;
    if (key == 9 || key == 13 || key == 16 || (key >= 37 && key <= 40)) return;
    set = set || setHidden;
    set(box, '', '');
    var menu = lookupMenu(box), q = box.value;
    if (q.length < 2) { menu.style.display = 'none'; return; }
    var xhr = new XMLHttpRequest();
    xhr.open('GET', '/Lookup.ashx?list=' + encodeURIComponent(list) + '&arg=' + encodeURIComponent(arg || '') + '&q=' + encodeURIComponent(q));
    xhr.onload = function () {
        if (box.value != q || xhr.status != 200) return;
        menu.innerHTML = '';
        xhr.responseText.split('\n').forEach(function (line) {
            if (!line) return;
            var p = line.split('\t'), item = document.createElement('div');
            item.textContent = p[1];
            item.style.cursor = 'pointer';
            item.onmousedown = function () {
                menu.style.display = 'none';
                box.value = p[0] ? p[1] : '';
                set(box, p[0], p[1]);
            };
            menu.appendChild(item);
        });
        var r = box.getBoundingClientRect();
        menu.style.left = r.left + window.pageXOffset + 'px';
        menu.style.top = r.bottom + window.pageYOffset + 'px';
        menu.style.display = '';
    };
    xhr.send();
}

function lookupMenu(box) {
    var menu = document.getElementById(box.id + '_list');
    if (!menu) {
        menu = document.createElement('div');
        menu.id = box.id + '_list';
        menu.style.cssText = 'position:absolute;background:#fff;border:1px solid #888;padding:2px;z-index:100';
        document.body.appendChild(menu);
        box.setAttribute('autocomplete', 'off');
        box.addEventListener('blur', function () { menu.style.display = 'none'; });
    }
    return menu;
}

function setHidden(box, value) {
    var hidden = document.getElementById(box.id + '_hidden');
    if (hidden) hidden.value = value;
}

function CallAjax(box, list, e, arg) { lookup(box, list, e, arg); }
function CallList(box, list, e) { lookup(box, list, e); }
function show_Scheme(box, list, e, arg) { lookup(box, list, e, arg); }
function InsurerCompany(box, list, e, arg) { lookup(box, list, e, arg); }

// The receipt book's client: the value "benaccno~n|c~dpid" fills its three hidden fields.
function CallAjaxclient(box, list, e) {
    lookup(box, list, e, '', function (box, value) {
        var p = value.split('~');
        document.getElementById('hiddenbenaccno').value = p[0] || '';
        document.getElementById('hiddenSegment').value = p[1] || '';
        document.getElementById('hiddenclientdpid').value = p[2] || '';
    });
}

// Several choices sent to the page's CallServer callback as "<prefix>~id;text,id;text", e.g.
// onkeyup="CallPicker(this,'Clients',event,'','Clients')" or
// onkeyup="CallPicker(this,'GenericAjaxList',event,'UnderlyingAssets~2','ScripsExchange')".
// The chosen names are listed after the box.
function CallPicker(box, list, e, arg, prefix) {
    lookup(box, list, e, arg, function (box, value, text) {
        if (!value) return;
        box.picked = (box.picked || []).concat(value.split('~')[0] + ';' + text.replace(/[,;~]/g, ' '));
        var names = document.getElementById(box.id + '_picked');
        if (!names) {
            names = document.createElement('span');
            names.id = box.id + '_picked';
            box.parentNode.insertBefore(names, box.nextSibling);
        }
        names.textContent = ' ' + box.picked.map(function (p) { return p.split(';')[1]; }).join(', ');
        box.value = '';
        CallServer(prefix + '~' + box.picked.join(','), '');
    });
}
