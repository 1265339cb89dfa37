// Shows a product's details from /Home/ProductInfo beside the button.
async function details(id, button) {
    const p = await (await fetch('/Home/ProductInfo/' + id)).json();
    button.insertAdjacentHTML('afterend', ` <span>${p.productName}: ${p.productPrice} ${p.currency},`
        + ` ${p.size} ${p.sizeUnit} <img src="${p.productImage}" height="40"></span>`);
}

// Posts a form and shows the message that comes back; returns the answer.
async function send(form, url) {
    const answer = await (await fetch(url, { method: 'POST', body: new FormData(form) })).json();
    form.querySelector('output').textContent = answer.message;
    return answer;
}

// Fills a select from a response of ItemCode/ItemName pairs; returns the answer.
async function fill(select, url, body) {
    const answer = await (await fetch(url, body ? { method: 'POST', body } : {})).json();
    select.innerHTML = (answer.data ?? []).map(item => `<option value="${item.itemCode}">${item.itemName}</option>`).join('');
    return answer;
}

// Fills a table from an endpoint that reads the DataTables server-side fields; a click on a heading
// sorts by that column. Columns are names, or [name, function drawing the cell].
function serverTable(table, url, columns) {
    const state = { start: 0, length: 10, column: -1, dir: '', search: '', total: 0 };
    const cell = (row, [name, draw]) => draw ? draw(row) : row[name[0].toLowerCase() + name.slice(1)] ?? '';
    async function load() {
        const form = new FormData();
        Object.entries({ draw: 1, start: state.start, length: state.length, 'search[value]': state.search,
            'order[0][column]': state.column, 'order[0][dir]': state.dir }).forEach(([key, value]) => form.append(key, value));
        columns.forEach((column, i) => form.append(`columns[${i}][name]`, [].concat(column)[0]));
        const answer = await (await fetch(url, { method: 'POST', body: form })).json();
        state.total = answer.recordsTotal;
        table.tBodies[0].innerHTML = answer.data.map(row =>
            '<tr>' + columns.map(column => `<td>${cell(row, [].concat(column))}</td>`).join('') + '</tr>').join('');
        table.caption.textContent = `${state.total} in all, from row ${Math.min(state.start + 1, state.total)}`;
    }
    table.tHead.onclick = e => {
        state.dir = state.column == e.target.cellIndex && state.dir == 'asc' ? 'desc' : 'asc';
        state.column = e.target.cellIndex;
        load();
    };
    load();
    return {
        page: step => {
            const start = state.start + step * state.length;
            if (start >= 0 && start < state.total) { state.start = start; load(); }
        },
        find: text => { state.search = text; state.start = 0; load(); }
    };
}
