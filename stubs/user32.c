/* Stands in for user32, as a plain window system that draws nothing: windows with a class, a text,
   a parent and a control id (CreateWindowExA, GetDlgItem, GetWindowTextA, SetWindowTextA), window
   classes (RegisterClassA, UnregisterClassA), the tree control's messages through SendMessageA,
   the keyboard and mouse state (GetAsyncKeyState, set through keybd_event and mouse_event),
   MessageBoxA (caption and text go to standard error) and SetRect. Windows and tree items are
   small handles: a window is its slot + 1, a tree item its slot + 1. Structures passed in are in
   their 32-bit layout, with pointers as 4-byte ints. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "stubs.h"

#define MAX_WINDOWS 256
#define MAX_ITEMS 1024
#define MAX_CLASSES 64
#define TVI_ROOT (-65536)
#define TVI_FIRST (-65535)

struct window { int used, parent, id, tree, first, caret, edit; char *text; };
struct item { int tree, parent, first_child, next, previous; char *text; };

static pthread_mutex_t user_lock = PTHREAD_MUTEX_INITIALIZER;
static struct window windows[MAX_WINDOWS + 1];
static struct item items[MAX_ITEMS + 1];
static char classes[MAX_CLASSES][64];
static unsigned char keys[256];

static struct window *window_of(void *handle)
{
    intptr_t slot = (intptr_t)handle;
    return slot > 0 && slot <= MAX_WINDOWS && windows[slot].used ? &windows[slot] : 0;
}

static char *copy_text(const char *text)
{
    return strdup(text ? text : "");
}

static int new_window(int parent, int id, int tree, const char *text)
{
    int slot;

    for (slot = 1; slot <= MAX_WINDOWS && windows[slot].used; slot++)
        ;
    if (slot > MAX_WINDOWS)
        return 0;
    windows[slot] = (struct window){ 1, parent, id, tree, 0, 0, 0, copy_text(text) };
    return slot;
}

void *CreateWindowExA(unsigned ex_style, const char *class_name, const char *name, unsigned style, int x, int y,
                      int width, int height, void *parent, void *menu, void *instance, void *param)
{
    int tree = (uintptr_t)class_name >= 0x10000 && !lstrcmpiA(class_name, "SysTreeView32"), slot;

    pthread_mutex_lock(&user_lock);
    slot = new_window((int)(intptr_t)parent, parent ? (int)(intptr_t)menu : 0, tree, name);
    pthread_mutex_unlock(&user_lock);
    return (void *)(intptr_t)slot;
}

void *GetDlgItem(void *dialog, int id)
{
    int slot;

    for (slot = 1; slot <= MAX_WINDOWS; slot++)
        if (windows[slot].used && windows[slot].parent == (int)(intptr_t)dialog && windows[slot].id == id)
            return (void *)(intptr_t)slot;
    set_last_error(1421);
    return 0;
}

int GetWindowTextA(void *handle, char *text, int max)
{
    struct window *window = window_of(handle);
    int length;

    if (!window || !text || max <= 0)
        return 0;
    length = (int)strlen(window->text);
    length = length < max - 1 ? length : max - 1;
    memcpy(text, window->text, (size_t)length);
    text[length] = 0;
    return length;
}

int SetWindowTextA(void *handle, const char *text)
{
    struct window *window = window_of(handle);

    if (!window)
        return 0;
    free(window->text);
    window->text = copy_text(text);
    return 1;
}

/* Links a new item under parent (0 for the root), after `after`: TVI_FIRST, TVI_LAST or an item. */
static int insert_item(int tree, int parent, int after, const char *text)
{
    int slot, last, *first = parent ? &items[parent].first_child : &windows[tree].first;

    for (slot = 1; slot <= MAX_ITEMS && items[slot].tree; slot++)
        ;
    if (slot > MAX_ITEMS || (parent && (parent < 1 || parent > MAX_ITEMS || items[parent].tree != tree)))
        return 0;
    items[slot] = (struct item){ tree, parent, 0, 0, 0, copy_text(text) };
    if (after == TVI_FIRST || !*first) {
        items[slot].next = *first;
        if (*first)
            items[*first].previous = slot;
        *first = slot;
        return slot;
    }
    for (last = *first; items[last].next && last != after; last = items[last].next)
        ;
    items[slot].previous = last;
    items[slot].next = items[last].next;
    if (items[last].next)
        items[items[last].next].previous = slot;
    items[last].next = slot;
    return slot;
}

static void delete_item(int slot)
{
    struct item *item = &items[slot];
    struct window *tree = &windows[item->tree];

    while (item->first_child)
        delete_item(item->first_child);
    if (item->previous)
        items[item->previous].next = item->next;
    else
        *(item->parent ? &items[item->parent].first_child : &tree->first) = item->next;
    if (item->next)
        items[item->next].previous = item->previous;
    if (tree->caret == slot)
        tree->caret = 0;
    free(item->text);
    memset(item, 0, sizeof *item);
}

static int tree_message(int tree, unsigned message, unsigned wparam, int lparam)
{
    int *insert = LOW(lparam);

    if (message != 0x1100 && lparam && lparam != TVI_ROOT && (lparam < 1 || lparam > MAX_ITEMS || items[lparam].tree != tree))
        return 0;
    switch (message) {
    case 0x1100: /* TVM_INSERTITEMA: hParent, hInsertAfter, then the TVITEMA (mask, hItem, state, stateMask, pszText) */
        return insert_item(tree, insert[0] == TVI_ROOT ? 0 : insert[0], insert[1], (insert[2] & 1) ? LOW(insert[6]) : "");
    case 0x1101: /* TVM_DELETEITEM */
        if (lparam != TVI_ROOT && lparam != 0) {
            delete_item(lparam);
            return 1;
        }
        while (windows[tree].first)
            delete_item(windows[tree].first);
        return 1;
    case 0x110A: /* TVM_GETNEXTITEM */
        switch (wparam) {
        case 0: return windows[tree].first;
        case 1: return lparam > 0 ? items[lparam].next : 0;
        case 2: return lparam > 0 ? items[lparam].previous : 0;
        case 3: return lparam > 0 ? items[lparam].parent : 0;
        case 4: return lparam > 0 ? items[lparam].first_child : 0;
        case 9: return windows[tree].caret;
        }
        return 0;
    case 0x110B: /* TVM_SELECTITEM */
        if (wparam != 9)
            return 0;
        windows[tree].caret = lparam > 0 ? lparam : 0;
        return 1;
    case 0x110E: /* TVM_EDITLABELA: an edit window holding the item's text */
        if (lparam <= 0)
            return 0;
        windows[tree].edit = new_window(tree, 0, 0, items[lparam].text);
        return windows[tree].edit;
    case 0x110F: /* TVM_GETEDITCONTROL */
        return windows[tree].edit;
    }
    return 0;
}

int SendMessageA(void *handle, unsigned message, unsigned wparam, int lparam)
{
    struct window *window = window_of(handle);
    int result;

    if (!window || !window->tree)
        return 0;
    pthread_mutex_lock(&user_lock);
    result = tree_message((int)(intptr_t)handle, message, wparam, lparam);
    pthread_mutex_unlock(&user_lock);
    return result;
}

/* WNDCLASSA in 32-bit layout: the class name is at +36. The atom is 0xC000 + slot. */
unsigned short RegisterClassA(const int *window_class)
{
    const char *name = LOW(window_class[9]);
    int slot, free_slot = -1;

    for (slot = 0; slot < MAX_CLASSES; slot++) {
        if (classes[slot][0] && !lstrcmpiA(classes[slot], name)) {
            set_last_error(1410);
            return 0;
        }
        if (!classes[slot][0] && free_slot < 0)
            free_slot = slot;
    }
    if (free_slot < 0 || !*name || strlen(name) >= sizeof classes[0])
        return 0;
    strcpy(classes[free_slot], name);
    return (unsigned short)(0xC000 + free_slot);
}

/* By atom (a value below 0x10000 in place of the name) or by name. */
int UnregisterClassA(const char *name, void *instance)
{
    uintptr_t atom = (uintptr_t)name;
    int slot;

    for (slot = 0; slot < MAX_CLASSES; slot++)
        if (classes[slot][0] && (atom < 0x10000 ? atom == 0xC000u + slot : !lstrcmpiA(classes[slot], name))) {
            classes[slot][0] = 0;
            return 1;
        }
    set_last_error(1411);
    return 0;
}

short GetAsyncKeyState(int key) { return key >= 0 && key < 256 && keys[key] ? (short)0x8000 : 0; }

void keybd_event(unsigned char key, unsigned char scan, unsigned flags, uintptr_t extra) { keys[key] = !(flags & 2); }

/* MOUSEEVENTF_LEFTDOWN 2 / LEFTUP 4, RIGHTDOWN 8 / RIGHTUP 16, MIDDLEDOWN 32 / MIDDLEUP 64. */
void mouse_event(unsigned flags, unsigned x, unsigned y, unsigned data, uintptr_t extra)
{
    static const int buttons[3] = { 1, 2, 4 };
    int button;

    for (button = 0; button < 3; button++) {
        if (flags & (2u << (2 * button)))
            keys[buttons[button]] = 1;
        if (flags & (4u << (2 * button)))
            keys[buttons[button]] = 0;
    }
}

int MessageBoxA(void *owner, const char *text, const char *caption, unsigned type)
{
    fprintf(stderr, "%s: %s\n", caption ? caption : "Error", text ? text : "");
    fflush(stderr);
    return 1;
}

int SetRect(int *rect, int left, int top, int right, int bottom)
{
    if (!rect)
        return 0;
    rect[0] = left;
    rect[1] = top;
    rect[2] = right;
    rect[3] = bottom;
    return 1;
}
