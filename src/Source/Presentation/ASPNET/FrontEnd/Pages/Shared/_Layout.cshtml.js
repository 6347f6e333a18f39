// The Vue app of a list page: a grid with Add / Edit / Delete in its footer, and the page's add / edit / delete modal.
// entity names the API (/api/<entity>), fields the state members the modal binds, required the ones with an error label
// (with their labels), lookup an optional select of /api/<lookup.entity> kept in step with state[lookup.field].
function listPage({ entity, title, fields, required, columns, lookup }) {
    return {
        setup() {
            const apiUrl = `/api/${entity}`;
            const state = Vue.reactive({
                mainTitle: null,
                ...Object.fromEntries(fields.map(field => [field, ''])),
                errors: Object.fromEntries(Object.keys(required).map(field => [field, ''])),
                deleteMode: false,
                isSubmitting: false
            });
            const refs = { mainGridRef: Vue.ref(null), mainModalRef: Vue.ref(null) };
            if (lookup) refs[`${lookup.field}Ref`] = Vue.ref(null);
            let mainGrid = null;

            const openModal = (action, row, deleteMode) => {
                state.mainTitle = `${action} ${title}`;
                fields.forEach(field => state[field] = row[field] ?? '');
                Object.keys(state.errors).forEach(field => state.errors[field] = '');
                state.deleteMode = deleteMode;
                bootstrap.Modal.getOrCreateInstance(refs.mainModalRef.value).show();
            };

            const openSelected = (action, deleteMode) => {
                const row = mainGrid.getSelectedData()[0];
                if (row) openModal(action, row, deleteMode);
            };

            const validate = () => {
                Object.entries(required).forEach(([field, label]) =>
                    state.errors[field] = String(state[field]).trim() ? '' : `${label} is required.`);
                return Object.values(state.errors).every(error => !error);
            };

            const handler = {
                handleSubmit: async () => {
                    if (!state.deleteMode && !validate()) return;
                    state.isSubmitting = true;
                    try {
                        const body = Object.fromEntries(fields.filter(field => field !== 'id').map(field => [field, state[field]]));
                        const response = await fetch(state.id ? `${apiUrl}/${state.id}` : apiUrl, {
                            method: state.deleteMode ? 'DELETE' : state.id ? 'PUT' : 'POST',
                            headers: { 'Content-Type': 'application/json' },
                            body: state.deleteMode ? undefined : JSON.stringify(body)
                        });
                        if (!response.ok) throw new Error(`${response.status} ${response.statusText}`);
                        bootstrap.Modal.getInstance(refs.mainModalRef.value).hide();
                        await mainGrid.setData();
                    } finally {
                        state.isSubmitting = false;
                    }
                }
            };

            Vue.onMounted(async () => {
                const toolbar = document.createElement('div');
                toolbar.innerHTML = '<button type="button" class="btn btn-sm btn-primary me-1">Add</button>'
                    + '<button type="button" class="btn btn-sm btn-secondary me-1">Edit</button>'
                    + '<button type="button" class="btn btn-sm btn-danger">Delete</button>';
                const [addButton, editButton, deleteButton] = toolbar.children;
                addButton.onclick = () => openModal('Add', {}, false);
                editButton.onclick = () => openSelected('Edit', false);
                deleteButton.onclick = () => openSelected('Delete', true);
                mainGrid = new Tabulator(refs.mainGridRef.value, {
                    ajaxURL: apiUrl,
                    layout: 'fitColumns',
                    selectableRows: 1,
                    footerElement: toolbar,
                    columns
                });

                if (!lookup) return;
                const select = document.createElement('select');
                select.className = 'form-select';
                select.add(new Option('', ''));
                const items = await (await fetch(`/api/${lookup.entity}`)).json();
                items.forEach(item => select.add(new Option(item.name, item.id)));
                select.onchange = () => state[lookup.field] = select.value ? Number(select.value) : '';
                Vue.watch(() => state[lookup.field], value => select.value = value, { immediate: true });
                refs[`${lookup.field}Ref`].value.appendChild(select);
            });

            return { state, handler, ...refs };
        }
    };
}
