Vue.createApp(listPage({
    entity: 'VendorGroup',
    title: 'Vendor Group',
    fields: ['id', 'name', 'description'],
    required: { name: 'Name' },
    columns: [
        { title: 'Name', field: 'name' },
        { title: 'Description', field: 'description' }
    ]
})).mount('#app');
