/*
 * Stand-in for msi.dll (Windows Installer): the functions that read an installer database, as
 * MsiInterop declares them, handing on to libmsi (msitools). Handles are numbers in a table, as
 * Windows Installer's are, so closing a handle twice or one never given is an error, not a crash.
 * Strings are UTF-16, as the W functions take them. Mono maps msi.dll to this library
 * (ObroVik.IE.Wizard.dll.config).
 */
#include <stdint.h>
#include <string.h>
#include <libmsi.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_OPEN_FAILED 110
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_UNKNOWN_PROPERTY 1608
#define ERROR_BAD_QUERY_SYNTAX 1615
#define ERROR_FUNCTION_FAILED 1627
#define MSI_NULL_INTEGER ((int)0x80000000)
#define VT_EMPTY 0
#define VT_I2 2
#define VT_I4 3
#define VT_LPSTR 30
#define VT_FILETIME 64

typedef struct { uint32_t low, high; } FILETIME;

static GPtrArray *handles;

static uintptr_t open_handle(gpointer object)
{
	if (!handles)
		handles = g_ptr_array_new();
	g_ptr_array_add(handles, object);
	return handles->len;
}

static gpointer object_of(uintptr_t handle, GType type)
{
	gpointer object;
	if (!handles || handle == 0 || handle > handles->len)
		return NULL;
	object = g_ptr_array_index(handles, handle - 1);
	return object && G_TYPE_CHECK_INSTANCE_TYPE(object, type) ? object : NULL;
}

/* Copies text into the caller's buffer of *size characters; *size becomes its length. */
static unsigned copy_string(const gchar *text, gunichar2 *buffer, uint32_t *size)
{
	glong length = 0;
	gunichar2 *wide = g_utf8_to_utf16(text ? text : "", -1, NULL, &length, NULL);
	unsigned result = ERROR_SUCCESS;
	if (buffer)
	{
		if ((glong)*size > length)
			memcpy(buffer, wide, (length + 1) * sizeof(gunichar2));
		else
			result = ERROR_MORE_DATA;
	}
	*size = (uint32_t)length;
	g_free(wide);
	return result;
}

unsigned MsiOpenDatabaseW(const gunichar2 *szDatabasePath, const gunichar2 *szPersist, uintptr_t *phDatabase)
{
	gchar *path;
	LibmsiDatabase *database;
	if (szPersist != NULL)
		return ERROR_INVALID_PARAMETER;
	path = g_utf16_to_utf8(szDatabasePath, -1, NULL, NULL, NULL);
	database = libmsi_database_new(path, LIBMSI_DB_FLAGS_READONLY, NULL, NULL);
	g_free(path);
	if (!database)
		return ERROR_OPEN_FAILED;
	*phDatabase = open_handle(database);
	return ERROR_SUCCESS;
}

unsigned MsiGetSummaryInformationW(uintptr_t hDatabase, const gunichar2 *szDatabasePath, unsigned uiUpdateCount, uintptr_t *phSummaryInfo)
{
	LibmsiDatabase *database = object_of(hDatabase, LIBMSI_TYPE_DATABASE);
	LibmsiSummaryInfo *info;
	if (!database)
		return ERROR_INVALID_HANDLE;
	info = libmsi_summary_info_new(database, uiUpdateCount, NULL);
	if (!info)
		return ERROR_FUNCTION_FAILED;
	*phSummaryInfo = open_handle(info);
	return ERROR_SUCCESS;
}

unsigned MsiSummaryInfoGetPropertyW(uintptr_t hSummaryInfo, unsigned uiProperty, unsigned *puiDataType, int *piValue,
	FILETIME *pftValue, gunichar2 *szValueBuf, uint32_t *pcchValueBuf)
{
	LibmsiSummaryInfo *info = object_of(hSummaryInfo, LIBMSI_TYPE_SUMMARY_INFO);
	guint64 time;
	if (!info)
		return ERROR_INVALID_HANDLE;
	switch (libmsi_summary_info_get_property_type(info, uiProperty, NULL))
	{
	case LIBMSI_PROPERTY_TYPE_STRING:
		*puiDataType = VT_LPSTR;
		return pcchValueBuf ? copy_string(libmsi_summary_info_get_string(info, uiProperty, NULL), szValueBuf, pcchValueBuf) : ERROR_SUCCESS;
	case LIBMSI_PROPERTY_TYPE_INT:
		*puiDataType = uiProperty == LIBMSI_PROPERTY_CODEPAGE ? VT_I2 : VT_I4;
		*piValue = libmsi_summary_info_get_int(info, uiProperty, NULL);
		return ERROR_SUCCESS;
	case LIBMSI_PROPERTY_TYPE_FILETIME:
		*puiDataType = VT_FILETIME;
		time = libmsi_summary_info_get_filetime(info, uiProperty, NULL);
		pftValue->low = (uint32_t)time;
		pftValue->high = (uint32_t)(time >> 32);
		return ERROR_SUCCESS;
	default:
		*puiDataType = VT_EMPTY;
		return uiProperty <= LIBMSI_PROPERTY_SECURITY ? ERROR_SUCCESS : ERROR_UNKNOWN_PROPERTY;
	}
}

unsigned MsiDatabaseOpenViewW(uintptr_t hDatabase, const gunichar2 *szQuery, uintptr_t *phView)
{
	LibmsiDatabase *database = object_of(hDatabase, LIBMSI_TYPE_DATABASE);
	LibmsiQuery *query;
	gchar *text;
	if (!database)
		return ERROR_INVALID_HANDLE;
	text = g_utf16_to_utf8(szQuery, -1, NULL, NULL, NULL);
	query = libmsi_query_new(database, text, NULL);
	g_free(text);
	if (!query)
		return ERROR_BAD_QUERY_SYNTAX;
	*phView = open_handle(query);
	return ERROR_SUCCESS;
}

unsigned MsiViewExecute(uintptr_t hView, uintptr_t hRecord)
{
	LibmsiQuery *query = object_of(hView, LIBMSI_TYPE_QUERY);
	if (!query)
		return ERROR_INVALID_HANDLE;
	return libmsi_query_execute(query, hRecord ? object_of(hRecord, LIBMSI_TYPE_RECORD) : NULL, NULL) ? ERROR_SUCCESS : ERROR_FUNCTION_FAILED;
}

/* A new record each time; the handle the caller passes in is not used. */
unsigned MsiViewFetch(uintptr_t hView, uintptr_t *phRecord)
{
	LibmsiQuery *query = object_of(hView, LIBMSI_TYPE_QUERY);
	LibmsiRecord *record;
	GError *error = NULL;
	if (!query)
		return ERROR_INVALID_HANDLE;
	record = libmsi_query_fetch(query, &error);
	if (!record)
	{
		unsigned result = error ? ERROR_FUNCTION_FAILED : ERROR_NO_MORE_ITEMS;
		g_clear_error(&error);
		return result;
	}
	*phRecord = open_handle(record);
	return ERROR_SUCCESS;
}

unsigned MsiViewClose(uintptr_t hView)
{
	LibmsiQuery *query = object_of(hView, LIBMSI_TYPE_QUERY);
	if (!query)
		return ERROR_INVALID_HANDLE;
	return libmsi_query_close(query, NULL) ? ERROR_SUCCESS : ERROR_FUNCTION_FAILED;
}

unsigned MsiRecordGetStringW(uintptr_t hRecord, unsigned iField, gunichar2 *szValueBuf, uint32_t *pcchValueBuf)
{
	LibmsiRecord *record = object_of(hRecord, LIBMSI_TYPE_RECORD);
	gchar *text;
	unsigned result;
	if (!record)
		return ERROR_INVALID_HANDLE;
	text = libmsi_record_get_string(record, iField);
	result = copy_string(text, szValueBuf, pcchValueBuf);
	g_free(text);
	return result;
}

int MsiRecordGetInteger(uintptr_t hRecord, unsigned iField)
{
	LibmsiRecord *record = object_of(hRecord, LIBMSI_TYPE_RECORD);
	return record ? libmsi_record_get_int(record, iField) : MSI_NULL_INTEGER;
}

unsigned MsiCloseHandle(uintptr_t hAny)
{
	if (!handles || hAny == 0 || hAny > handles->len || !g_ptr_array_index(handles, hAny - 1))
		return ERROR_INVALID_HANDLE;
	g_object_unref(g_ptr_array_index(handles, hAny - 1));
	g_ptr_array_index(handles, hAny - 1) = NULL;
	return ERROR_SUCCESS;
}
