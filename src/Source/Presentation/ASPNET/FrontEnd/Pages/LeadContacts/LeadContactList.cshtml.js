Vue.createApp(listPage({
    entity: 'LeadContact',
    title: 'Lead Contact',
    fields: ['id', 'leadId', 'number', 'fullName', 'description', 'addressStreet', 'addressCity', 'addressState',
        'addressZipCode', 'addressCountry', 'mobileNumber', 'phoneNumber', 'faxNumber', 'email', 'website',
        'whatsApp', 'linkedIn', 'facebook', 'twitter', 'instagram'],
    required: { leadId: 'Lead', fullName: 'Full Name', addressStreet: 'Street', addressCity: 'City', addressState: 'State', mobileNumber: 'Mobile Number', email: 'Email' },
    lookup: { field: 'leadId', entity: 'Lead' },
    columns: [
        { title: 'Number', field: 'number' },
        { title: 'Full Name', field: 'fullName' },
        { title: 'Lead', field: 'lead.name' },
        { title: 'Mobile Number', field: 'mobileNumber' },
        { title: 'Email', field: 'email' },
        { title: 'City', field: 'addressCity' }
    ]
})).mount('#app');
