/* Stand-in for the maker's recovery engine IosWeixinRecover.dll. It carves nothing: the message
   rows of infolder/fts_message.db are copied into outfolder/RecoverIosWeixin.db in the shape the
   engine writes, each with isDelete 0. */
#define _GNU_SOURCE
#include <string.h>
#include "shared.h"

/* Picks the table's columns that hold the user-name id, the time and the message. */
static int content_columns(sqlite3 *db, const char *table, char *uid, char *time, char *msg)
{
	sqlite3_stmt *st = NULL;
	char *sql = sqlite3_mprintf("PRAGMA src.table_info(\"%w\")", table);
	uid[0] = time[0] = msg[0] = '\0';
	int rc = sqlite3_prepare_v2(db, sql, -1, &st, NULL);
	sqlite3_free(sql);
	if (rc != SQLITE_OK)
		return 0;
	while (sqlite3_step(st) == SQLITE_ROW) {
		const char *name = (const char *)sqlite3_column_text(st, 1);
		if (!time[0] && strcasestr(name, "createtime"))
			snprintf(time, 256, "%s", name);
		else if (!msg[0] && strcasestr(name, "message"))
			snprintf(msg, 256, "%s", name);
		else if (!uid[0] && strcasestr(name, "usernameid"))
			snprintf(uid, 256, "%s", name);
	}
	sqlite3_finalize(st);
	return uid[0] && time[0] && msg[0];
}

static int recover(const char *in, const char *out)
{
	sqlite3 *db = NULL;
	sqlite3_stmt *st = NULL;
	char uid[256], time[256], msg[256];
	int rc = open_with_source(out, in, &db);
	if (rc == SQLITE_OK)
		rc = sqlite3_exec(db, "CREATE TABLE fts_message_table(usernameid INTEGER, createtime INTEGER, message TEXT, isDelete INTEGER);"
			"CREATE TABLE fts_username_id(usernameid INTEGER, UsrName TEXT, isDelete INTEGER);"
			"INSERT INTO fts_username_id SELECT usernameid, UsrName, 0 FROM src.fts_username_id;", NULL, NULL, NULL);
	if (rc == SQLITE_OK)
		rc = sqlite3_prepare_v2(db, "SELECT name FROM src.sqlite_master WHERE type = 'table' AND name LIKE '%\\_content' ESCAPE '\\'", -1, &st, NULL);
	while (rc == SQLITE_OK && sqlite3_step(st) == SQLITE_ROW) {
		const char *table = (const char *)sqlite3_column_text(st, 0);
		if (content_columns(db, table, uid, time, msg)) {
			char *sql = sqlite3_mprintf("INSERT INTO fts_message_table SELECT \"%w\", \"%w\", \"%w\", 0 FROM src.\"%w\"",
				uid, time, msg, table);
			rc = sqlite3_exec(db, sql, NULL, NULL, NULL);
			sqlite3_free(sql);
		}
	}
	sqlite3_finalize(st);
	sqlite3_close(db);
	return rc;
}

int IosWeixinRevocer1(const uint16_t *infolder, const uint16_t *outfolder, const uint16_t *logfile)
{
	char dir[4096], in[4200], out[4200], log[4096];
	bstr_to_utf8(infolder, dir, sizeof dir);
	snprintf(in, sizeof in, "%s/fts_message.db", dir);
	bstr_to_utf8(outfolder, dir, sizeof dir);
	snprintf(out, sizeof out, "%s/RecoverIosWeixin.db", dir);
	int rc = access(in, R_OK) == 0 ? recover(in, out) : 2;
	bstr_to_utf8(logfile, log, sizeof log);
	FILE *f = fopen(log, "a");
	if (f != NULL) {
		fprintf(f, "recover %s: %d\n", in, rc);
		fclose(f);
	}
	return rc;
}
