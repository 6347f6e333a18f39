const App = {
    setup() {
        const apiUrl = '/api/VendorContact';
        const fields = ['id', 'name', 'number', 'phoneNumber', 'emailAddress', 'jobTitle', 'vendorId', 'description'];
        const required = { name: 'Name', phoneNumber: 'PhoneNumber', emailAddress: 'EmailAddress', jobTitle: 'JobTitle', vendorId: 'Vendor' };
        const state = Vue.reactive({
            mainTitle: null,
            ...Object.fromEntries(fields.map(field => [field, ''])),
            errors: { name: '', phoneNumber: '', emailAddress: '', jobTitle: '', vendorId: '' },
            deleteMode: false,
            isSubmitting: false
        });
        const mainGridRef = Vue.ref(null);
        const mainModalRef = Vue.ref(null);
        const vendorIdRef = Vue.ref(null);
        let mainGrid = null;

        const openModal = (title, row, deleteMode) => {
            state.mainTitle = title;
            fields.forEach(field => state[field] = row[field] ?? '');
            Object.keys(state.errors).forEach(field => state.errors[field] = '');
            state.deleteMode = deleteMode;
            bootstrap.Modal.getOrCreateInstance(mainModalRef.value).show();
        };

        const openSelected = (title, deleteMode) => {
            const row = mainGrid.getSelectedData()[0];
            if (row) openModal(title, row, deleteMode);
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
                    bootstrap.Modal.getInstance(mainModalRef.value).hide();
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
            addButton.onclick = () => openModal('Add Vendor Contact', {}, false);
            editButton.onclick = () => openSelected('Edit Vendor Contact', false);
            deleteButton.onclick = () => openSelected('Delete Vendor Contact', true);
            mainGrid = new Tabulator(mainGridRef.value, {
                ajaxURL: apiUrl,
                layout: 'fitColumns',
                selectableRows: 1,
                footerElement: toolbar,
                columns: [
                    { title: 'Number', field: 'number' },
                    { title: 'Name', field: 'name' },
                    { title: 'Vendor', field: 'vendor.name' },
                    { title: 'Job Title', field: 'jobTitle' },
                    { title: 'Phone Number', field: 'phoneNumber' },
                    { title: 'Email Address', field: 'emailAddress' }
                ]
            });

            const vendorSelect = document.createElement('select');
            vendorSelect.className = 'form-select';
            vendorSelect.add(new Option('', ''));
            const vendors = await (await fetch('/api/Vendor')).json();
            vendors.forEach(vendor => vendorSelect.add(new Option(vendor.name, vendor.id)));
            vendorSelect.onchange = () => state.vendorId = vendorSelect.value ? Number(vendorSelect.value) : '';
            Vue.watch(() => state.vendorId, vendorId => vendorSelect.value = vendorId, { immediate: true });
            vendorIdRef.value.appendChild(vendorSelect);
        });

        return { state, handler, mainGridRef, mainModalRef, vendorIdRef };
    }
};

Vue.createApp(App).mount('#app');
