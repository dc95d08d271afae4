-- The tables and columns the game's SQL reads. The host makes each database file it is asked for
-- (material.db, resources2.db) from this whole file.

-- material.db
CREATE TABLE accessory_info (
	id TEXT PRIMARY KEY,
	avatar_type INTEGER NOT NULL,
	combine_id TEXT NOT NULL DEFAULT '',
	render_type TEXT NOT NULL,
	set_to TEXT NOT NULL
);

CREATE TABLE accessory_rule (
	avatar_type INTEGER NOT NULL,
	exclusive_type TEXT NOT NULL DEFAULT ''
);

CREATE TABLE animation_effect (
	id TEXT NOT NULL,
	attach_to_bone TEXT,
	obj_name TEXT,
	is_mirror INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE animation_passive (
	id TEXT PRIMARY KEY,
	passive_animation TEXT NOT NULL
);

-- resources2.db
CREATE TABLE scenes (
	id INTEGER PRIMARY KEY,
	prefab_name TEXT NOT NULL,
	info INTEGER
);

CREATE TABLE text_animation (
	id INTEGER PRIMARY KEY,
	animation_name TEXT NOT NULL
);

CREATE TABLE resources (
	file_name TEXT NOT NULL
);
