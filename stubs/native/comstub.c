/* Stand-in for a native COM object (there is no COM runtime here), built as libcomstub.so.
 * An object with the IUnknown vtable (QueryInterface/AddRef/Release over a reference count) that
 * Marshal.GetObjectForIUnknown turns into a real runtime-callable wrapper. The object is never
 * freed, so its count can still be read after the last Release; each Release also stamps the
 * object with a process-wide sequence number, so the order of releases can be read. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct ComObject ComObject;

typedef struct {
    int32_t (*QueryInterface)(ComObject *self, const uint8_t *iid, void **out);
    uint32_t (*AddRef)(ComObject *self);
    uint32_t (*Release)(ComObject *self);
} IUnknownVtbl;

struct ComObject {
    const IUnknownVtbl *vtbl;
    uint32_t refs;
    uint32_t lastRelease;
};

static uint32_t releaseSequence;

static const uint8_t IID_IUnknown[16] = { 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static uint32_t AddRef(ComObject *self) { return ++self->refs; }

static uint32_t Release(ComObject *self)
{
    self->lastRelease = ++releaseSequence;
    return self->refs ? --self->refs : 0;
}

static int32_t QueryInterface(ComObject *self, const uint8_t *iid, void **out)
{
    if (memcmp(iid, IID_IUnknown, 16) != 0) {
        *out = NULL;
        return (int32_t)0x80004002; /* E_NOINTERFACE */
    }
    *out = self;
    AddRef(self);
    return 0;
}

static const IUnknownVtbl vtbl = { QueryInterface, AddRef, Release };

/* A new object holding one reference, the caller's. */
ComObject *ComStubCreate(void)
{
    ComObject *o = malloc(sizeof *o);
    o->vtbl = &vtbl;
    o->refs = 1;
    o->lastRelease = 0;
    return o;
}

uint32_t ComStubReferenceCount(ComObject *o) { return o->refs; }

uint32_t ComStubLastRelease(ComObject *o) { return o->lastRelease; }
