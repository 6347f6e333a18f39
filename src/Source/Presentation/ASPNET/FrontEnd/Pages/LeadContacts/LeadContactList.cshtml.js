const App = {
    setup() {
        const apiUrl = '/api/LeadContact';
        const fields = ['id', 'leadId', 'number', 'fullName', 'description', 'addressStreet', 'addressCity', 'addressState',
            'addressZipCode', 'addressCountry', 'mobileNumber', 'phoneNumber', 'faxNumber', 'email', 'website',
            'whatsApp', 'linkedIn', 'facebook', 'twitter', 'instagram'];
        const required = { leadId: 'Lead', fullName: 'Full Name', addressStreet: 'Street', addressCity: 'City', addressState: 'State', mobileNumber: 'Mobile Number', email: 'Email' };
        const state = Vue.reactive({
            mainTitle: null,
            ...Object.fromEntries(fields.map(field => [field, ''])),
            errors: { leadId: '', fullName: '', addressStreet: '', addressCity: '', addressState: '', mobileNumber: '', email: '' },
            deleteMode: false,
            isSubmitting: false
        });
        const mainGridRef = Vue.ref(null);
        const mainModalRef = Vue.ref(null);
        const leadIdRef = Vue.ref(null);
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
            addButton.onclick = () => openModal('Add Lead Contact', {}, false);
            editButton.onclick = () => openSelected('Edit Lead Contact', false);
            deleteButton.onclick = () => openSelected('Delete Lead Contact', true);
            mainGrid = new Tabulator(mainGridRef.value, {
                ajaxURL: apiUrl,
                layout: 'fitColumns',
                selectableRows: 1,
                footerElement: toolbar,
                columns: [
                    { title: 'Number', field: 'number' },
                    { title: 'Full Name', field: 'fullName' },
                    { title: 'Lead', field: 'lead.name' },
                    { title: 'Mobile Number', field: 'mobileNumber' },
                    { title: 'Email', field: 'email' },
                    { title: 'City', field: 'addressCity' }
                ]
            });

            const leadSelect = document.createElement('select');
            leadSelect.className = 'form-select';
            leadSelect.add(new Option('', ''));
            const leads = await (await fetch('/api/Lead')).json();
            leads.forEach(lead => leadSelect.add(new Option(lead.name, lead.id)));
            leadSelect.onchange = () => state.leadId = leadSelect.value ? Number(leadSelect.value) : '';
            Vue.watch(() => state.leadId, leadId => leadSelect.value = leadId, { immediate: true });
            leadIdRef.value.appendChild(leadSelect);
        });

        return { state, handler, mainGridRef, mainModalRef, leadIdRef };
    }
};

Vue.createApp(App).mount('#app');
