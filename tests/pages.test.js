const { test, before, after } = require('node:test');
const assert = require('node:assert/strict');
const { spawn } = require('node:child_process');
const fs = require('node:fs');
const net = require('node:net');
const os = require('node:os');
const path = require('node:path');
const { chromium } = require('playwright-core');

const project = path.resolve(__dirname, '../src/Source/Presentation/ASPNET');
let server;
let browser;
let baseUrl;

before(async () => {
    const port = await new Promise(resolve => {
        const probe = net.createServer().listen(0, '127.0.0.1', () => {
            const { port } = probe.address();
            probe.close(() => resolve(port));
        });
    });
    baseUrl = `http://127.0.0.1:${port}`;
    const database = path.join(fs.mkdtempSync(path.join(os.tmpdir(), 'aspnet-test-')), 'test.db');
    server = spawn('dotnet', ['bin/Debug/net10.0/ASPNET.dll', '--urls', baseUrl], {
        cwd: project,
        env: { ...process.env, ConnectionStrings__Default: `Data Source=${database}` },
        stdio: 'ignore'
    });
    for (let tries = 0; ; tries++) {
        try {
            if ((await fetch(`${baseUrl}/api/Vendor`)).ok) break;
        } catch (error) {
            if (tries > 120) throw error;
        }
        await new Promise(resolve => setTimeout(resolve, 500));
    }
    browser = await chromium.launch({
        executablePath: '/usr/bin/chromium',
        args: ['--no-sandbox', '--disable-gpu', '--disable-background-networking', '--disable-component-update', '--disable-sync', '--no-first-run']
    });
});

after(async () => {
    await browser?.close();
    server?.kill();
});

async function openPage(url) {
    const page = await browser.newPage();
    page.on('pageerror', error => assert.fail(error));
    await page.goto(baseUrl + url);
    await page.locator('.tabulator').waitFor();
    return page;
}

const field = (page, name) => page.locator(`#MainModal label[for="${name}"] + *`);
const error = (page, name) => page.locator(`#MainModal label[for="${name}"] ~ label.text-danger`);
const column = (page, name) => page.locator(`.tabulator-row .tabulator-cell[tabulator-field="${name}"]`).allInnerTexts();

async function openModal(page, button, rowText) {
    if (rowText) await page.locator('.tabulator-row', { hasText: rowText }).locator('.tabulator-cell').first().click();
    await page.getByRole('button', { name: button, exact: true }).click();
    await page.locator('#MainModal.show').waitFor();
}

async function save(page) {
    await page.click('#MainSaveButton');
    await page.locator('#MainModal').waitFor({ state: 'hidden' });
    await page.locator('#MainSaveButton:not([disabled])').waitFor({ state: 'attached' });
}

async function fillFields(page, values) {
    for (const [name, value] of Object.entries(values)) await field(page, name).fill(value);
}

const list = async entity => (await fetch(`${baseUrl}/api/${entity}`)).json();

test('Vendor Group List: add, edit and delete groups', async () => {
    const page = await openPage('/VendorGroups/VendorGroupList');
    await openModal(page, 'Add');
    assert.equal(await page.locator('#MainModal .modal-title').innerText(), 'Add Vendor Group');
    await page.click('#MainSaveButton');
    assert.equal(await error(page, 'Name').innerText(), 'Name is required.');
    assert.deepEqual(await list('VendorGroup'), []);

    await field(page, 'Name').fill('Group A');
    await field(page, 'Description').fill('First group');
    await save(page);
    await openModal(page, 'Add');
    assert.equal(await field(page, 'Name').inputValue(), '');
    await field(page, 'Name').fill('Group B');
    await save(page);

    await openModal(page, 'Edit', 'Group A');
    assert.equal(await field(page, 'Name').inputValue(), 'Group A');
    await field(page, 'Name').fill('Group A2');
    await save(page);
    await openModal(page, 'Delete', 'Group B');
    assert.equal(await page.locator('#MainSaveButton').innerText(), 'Delete');
    await save(page);

    await page.reload();
    await page.locator('.tabulator-row').first().waitFor();
    assert.deepEqual(await column(page, 'name'), ['Group A2']);
    assert.deepEqual(await column(page, 'description'), ['First group']);
});

test('Vendor Contact List: numbered contacts with a vendor', async () => {
    const page = await openPage('/VendorContacts/VendorContactList');
    const vendor = field(page, 'VendorId').locator('select');
    await openModal(page, 'Add');
    await fillFields(page, { Name: 'Ann', PhoneNumber: '555-1', EmailAddress: 'ann@example.com', JobTitle: 'Buyer' });
    await page.click('#MainSaveButton');
    assert.equal(await error(page, 'VendorId').innerText(), 'Vendor is required.');
    assert.equal(await error(page, 'Name').innerText(), '');
    assert.deepEqual(await list('VendorContact'), []);

    await vendor.selectOption({ label: 'Acme Supplies' });
    await save(page);
    await openModal(page, 'Add');
    assert.equal(await vendor.inputValue(), '');
    await fillFields(page, { Name: 'Bob', PhoneNumber: '555-2', EmailAddress: 'bob@example.com', JobTitle: 'Clerk' });
    await vendor.selectOption({ label: 'Globex Trading' });
    await save(page);
    const numbers = await column(page, 'number');
    assert.match(numbers[0], /^VC\d{5}$/);
    assert.notEqual(numbers[0], numbers[1]);
    assert.deepEqual(await column(page, 'vendor.name'), ['Acme Supplies', 'Globex Trading']);

    await openModal(page, 'Edit', 'Ann');
    assert.equal(await vendor.inputValue(), '1');
    assert.equal(await field(page, 'Number').inputValue(), numbers[0]);
    await vendor.selectOption({ label: 'Initech Parts' });
    await save(page);
    await openModal(page, 'Delete', 'Bob');
    await save(page);

    await page.reload();
    await page.locator('.tabulator-row').first().waitFor();
    assert.deepEqual(await column(page, 'number'), [numbers[0]]);
    assert.deepEqual(await column(page, 'vendor.name'), ['Initech Parts']);
    assert.deepEqual(await column(page, 'jobTitle'), ['Buyer']);
});

test('Lead Contact List: numbered contacts with a lead, every field kept', async () => {
    const page = await openPage('/LeadContacts/LeadContactList');
    const lead = field(page, 'LeadId').locator('select');
    const values = {
        FullName: 'Cara Diaz', Description: 'Met at the fair', AddressStreet: '1 Main St', AddressState: 'CA',
        AddressZipCode: '90001', AddressCountry: 'USA', MobileNumber: '555-10', PhoneNumber: '555-11', FaxNumber: '555-12',
        Email: 'cara@example.com', Website: 'cara.example.com', WhatsApp: '555-13', LinkedIn: 'in/cara',
        Facebook: 'fb/cara', Twitter: '@cara', Instagram: 'ig/cara'
    };
    await openModal(page, 'Add');
    await fillFields(page, values);
    await lead.selectOption({ label: 'Contoso Foods' });
    await page.click('#MainSaveButton');
    assert.equal(await error(page, 'AddressCity').innerText(), 'City is required.');
    assert.equal(await error(page, 'FullName').innerText(), '');
    assert.deepEqual(await list('LeadContact'), []);

    await field(page, 'AddressCity').fill('Los Angeles');
    await save(page);
    await openModal(page, 'Add');
    await fillFields(page, { ...values, FullName: 'Dan Eck', AddressCity: 'Denver' });
    await lead.selectOption({ label: 'Fabrikam Homes' });
    await save(page);
    const numbers = await column(page, 'number');
    assert.match(numbers[0], /^LC\d{5}$/);
    assert.notEqual(numbers[0], numbers[1]);
    assert.deepEqual(await column(page, 'lead.name'), ['Contoso Foods', 'Fabrikam Homes']);

    await openModal(page, 'Edit', 'Cara Diaz');
    assert.equal(await lead.inputValue(), '2');
    for (const [name, value] of Object.entries({ ...values, AddressCity: 'Los Angeles', Number: numbers[0] }))
        assert.equal(await field(page, name).inputValue(), value, name);
    await field(page, 'LinkedIn').fill('in/cara-diaz');
    await save(page);
    await openModal(page, 'Delete', 'Dan Eck');
    await save(page);

    await page.reload();
    await page.locator('.tabulator-row').first().waitFor();
    assert.deepEqual(await column(page, 'number'), [numbers[0]]);
    assert.deepEqual(await column(page, 'lead.name'), ['Contoso Foods']);
    assert.equal((await list('LeadContact'))[0].linkedIn, 'in/cara-diaz');
});
