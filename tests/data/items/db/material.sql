-- dance01 carries a mirrored spark on the head; duo01's partner plays duo01_b.
INSERT INTO animation_effect (id, attach_to_bone, obj_name, is_mirror) VALUES ('dance01', 'head_jnt', 'spark', 1);
INSERT INTO animation_passive (id, passive_animation) VALUES ('duo01', 'duo01_b');
