Vue.createApp(listPage({
    entity: 'VendorContact',
    title: 'Vendor Contact',
    fields: ['id', 'name', 'number', 'phoneNumber', 'emailAddress', 'jobTitle', 'vendorId', 'description'],
    required: { name: 'Name', phoneNumber: 'PhoneNumber', emailAddress: 'EmailAddress', jobTitle: 'JobTitle', vendorId: 'Vendor' },
    lookup: { field: 'vendorId', entity: 'Vendor' },
    columns: [
        { title: 'Number', field: 'number' },
        { title: 'Name', field: 'name' },
        { title: 'Vendor', field: 'vendor.name' },
        { title: 'Job Title', field: 'jobTitle' },
        { title: 'Phone Number', field: 'phoneNumber' },
        { title: 'Email Address', field: 'emailAddress' }
    ]
})).mount('#app');
