-- Accessory rules: each type excludes itself; a dress (4) excludes tops (2) and pants (3), which exclude it.
INSERT INTO accessory_rule (avatar_type, exclusive_type) VALUES (1, '1'), (2, '2,4'), (3, '3,4'), (4, '2,3,4');
INSERT INTO accessory_info (id, avatar_type, combine_id, render_type, set_to) VALUES
	('hair01', 1, '', '0', 'head_jnt'), ('hair02', 1, '', '0', 'head_jnt'),
	('top01', 2, '', '1', ''), ('pants01', 3, '', '0', 'm_spineA_jnt'), ('dress01', 4, '', '0', 'm_spineA_jnt');
