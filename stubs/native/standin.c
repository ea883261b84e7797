/* Stand-in for the two native libraries the program calls through P/Invoke: macOS IOKit (power
   assertions and the hardware registry) and the crash reporter library checkuplib.dylib.
   Built by 005_A/Build.targets with gcc; A.exe.config maps both library names to it. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define IO_RETURN_SUCCESS 0
#define IO_RETURN_BAD_ARGUMENT ((int)0xE00002C2)
#define MAX_ASSERTIONS 64

static uint32_t held[MAX_ASSERTIONS];
static uint32_t next_id;
static int crash_reporter_running;

/* Power assertions: each one is held until released; nothing on this machine is kept awake. */
int IOPMAssertionCreateWithName(const char *type, uint32_t level, const char *name, intptr_t *assertion)
{
	*assertion = 0;
	if (type == NULL || name == NULL)
		return IO_RETURN_BAD_ARGUMENT;
	for (int i = 0; i < MAX_ASSERTIONS; i++) {
		if (held[i] == 0) {
			held[i] = ++next_id;
			*assertion = held[i];
			return IO_RETURN_SUCCESS;
		}
	}
	return IO_RETURN_BAD_ARGUMENT;
}

int IOPMAssertionRelease(uint32_t assertion)
{
	for (int i = 0; i < MAX_ASSERTIONS; i++) {
		if (assertion != 0 && held[i] == assertion) {
			held[i] = 0;
			return IO_RETURN_SUCCESS;
		}
	}
	return IO_RETURN_BAD_ARGUMENT;
}

/* The hardware registry: this machine has no IOKit services, so no lookup finds one. */
void *IOServiceMatching(const char *name)
{
	return name == NULL ? NULL : strdup(name);
}

uint32_t IOServiceGetMatchingService(uint32_t master_port, void *matching)
{
	free(matching);
	return 0;
}

void *IORegistryEntryCreateCFProperty(uint32_t entry, void *key, void *allocator, uint32_t options)
{
	return NULL;
}

int IOObjectRelease(uint32_t object)
{
	return object == 0 ? IO_RETURN_BAD_ARGUMENT : IO_RETURN_SUCCESS;
}

/* The crash reporter only records whether it is running. */
void runCrashReporter(void)
{
	crash_reporter_running = 1;
}

void stopCrashReporter(void)
{
	crash_reporter_running = 0;
}
