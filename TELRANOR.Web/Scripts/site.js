// TELRANOR: posts forms and loads partial views with fetch(), or shows the message of a JSON answer.
// <form data-ajax="true" data-target="#id">  posts the form; an HTML answer replaces the target's content.
// <a data-ajax="true" href="..." data-target="#id" data-confirm="...">  loads (GET) the link into the target.
// <div data-load="url"></div>  is filled from url when the page opens.
var site = (function () {
    var jsonHandlers = {};

    function message(text, ok) {
        var box = document.getElementById('site-message');
        if (!box || !text) return;
        box.textContent = text;
        box.className = 'message ' + (ok ? 'ok' : 'error');
        box.hidden = false;
    }

    function fill(target, html) {
        var el = typeof target === 'string' ? document.querySelector(target) : target;
        if (!el) return;
        el.innerHTML = html;
        el.querySelectorAll('script').forEach(function (old) {
            var s = document.createElement('script');
            s.text = old.text;
            old.parentNode.replaceChild(s, old);
        });
        el.querySelectorAll('[data-load]').forEach(function (x) { load(x.getAttribute('data-load'), x); });
    }

    function answer(response, target, formId) {
        var type = response.headers.get('Content-Type') || '';
        if (type.indexOf('json') >= 0) {
            return response.json().then(function (res) {
                var status = res.status !== undefined ? res.status : (res.Status !== undefined ? res.Status : res.Result);
                var ok = status === 0 || status === true;
                message(res.message || res.Message || res.Notication, ok);
                if (formId && jsonHandlers[formId]) jsonHandlers[formId](res);
                return res;
            });
        }
        if (type.indexOf('text/html') >= 0) {
            return response.text().then(function (html) {
                if (target) fill(target, html); else if (!response.ok) message(response.status + ' ' + response.statusText, false);
                return html;
            });
        }
        return response.blob();
    }

    function load(url, target) {
        return fetch(url, { credentials: 'same-origin', headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (r) { return answer(r, target); });
    }

    function post(url, data, target, formId) {
        var body = data instanceof FormData ? data : toForm(data);
        return fetch(url, { method: 'POST', body: body, credentials: 'same-origin', headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (r) { return answer(r, target, formId); });
    }

    function toForm(data) {
        var form = new FormData();
        Object.keys(data || {}).forEach(function (key) {
            var value = data[key];
            if (Array.isArray(value)) value.forEach(function (v) { form.append(key, v); });
            else if (value !== undefined && value !== null) form.append(key, value);
        });
        return form;
    }

    document.addEventListener('submit', function (e) {
        var form = e.target;
        if (form.getAttribute('data-ajax') !== 'true') return;
        e.preventDefault();
        post(form.action, new FormData(form), form.getAttribute('data-target'), form.id);
    });

    document.addEventListener('click', function (e) {
        var link = e.target.closest('a[data-ajax="true"]');
        if (!link) return;
        e.preventDefault();
        if (link.getAttribute('data-confirm') && !confirm(link.getAttribute('data-confirm'))) return;
        var url = link.getAttribute('href');
        if (link.getAttribute('data-method') === 'post') post(url, {}, link.getAttribute('data-target'));
        else load(url, link.getAttribute('data-target'));
    });

    document.addEventListener('DOMContentLoaded', function () {
        document.querySelectorAll('[data-load]').forEach(function (x) { load(x.getAttribute('data-load'), x); });
    });

    return {
        load: load,
        post: post,
        fill: fill,
        message: message,
        onJson: function (formId, handler) { jsonHandlers[formId] = handler; }
    };
})();
