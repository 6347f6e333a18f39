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
