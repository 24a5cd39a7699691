/* Stand-in for the maker's recovery engine WSDBRecovery.dll. It carves nothing: the scanned
   database is copied to the output folder, every table with its rows and one more column,
   isdeleted, 0 on every row. */
#include "shared.h"

static char logdir[4096];

void WSDBRecoveryInitLog(const uint16_t *dir)
{
	bstr_to_utf8(dir, logdir, sizeof logdir);
}

int WSDBRecoveryInit(const uint16_t *configdbpath)
{
	char path[4096];
	sqlite3 *db = NULL;
	bstr_to_utf8(configdbpath, path, sizeof path);
	int rc = sqlite3_open_v2(path, &db, SQLITE_OPEN_READONLY, NULL);
	if (rc == SQLITE_OK)
		rc = sqlite3_exec(db, "SELECT count(*) FROM sqlite_master", NULL, NULL, NULL);
	sqlite3_close(db);
	return rc;
}

static void write_log(const char *name, int rc)
{
	char path[4200];
	snprintf(path, sizeof path, "%s/WSDBRecovery.log", logdir[0] ? logdir : ".");
	FILE *f = fopen(path, "a");
	if (f != NULL) {
		fprintf(f, "scan %s: %d\n", name, rc);
		fclose(f);
	}
}

static int copy_tables(const char *in, const char *out)
{
	sqlite3 *db = NULL;
	sqlite3_stmt *st = NULL;
	int rc = open_with_source(out, in, &db);
	if (rc == SQLITE_OK)
		rc = sqlite3_prepare_v2(db, "SELECT name FROM src.sqlite_master WHERE type = 'table' "
			"AND name NOT LIKE 'sqlite%' AND sql NOT LIKE 'CREATE VIRTUAL%'", -1, &st, NULL);
	while (rc == SQLITE_OK && sqlite3_step(st) == SQLITE_ROW) {
		char *sql = sqlite3_mprintf("CREATE TABLE main.\"%w\" AS SELECT *, 0 AS isdeleted FROM src.\"%w\"",
			sqlite3_column_text(st, 0), sqlite3_column_text(st, 0));
		rc = sqlite3_exec(db, sql, NULL, NULL, NULL);
		sqlite3_free(sql);
	}
	sqlite3_finalize(st);
	sqlite3_close(db);
	return rc;
}

int WSDBNormalScan_v2(const char *indir, const char *outdir, int systemtype, int scantype, void *unknown)
{
	char in[4200], out[4200];
	const char *name = scantype == 18 ? "WCDB_Contact.sqlite" : scantype == 19 ? "fts_message.db" : NULL;
	if (name == NULL)
		return 1;
	snprintf(in, sizeof in, "%s/%s", indir, name);
	snprintf(out, sizeof out, "%s/%s", outdir, name);
	path_separators(in);
	path_separators(out);
	int rc = access(in, R_OK) == 0 ? copy_tables(in, out) : 2;
	write_log(name, rc);
	return rc;
}
