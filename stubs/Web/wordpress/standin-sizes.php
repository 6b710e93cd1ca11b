<?php
// Must-use plugin of the stand-in sites: the theme image size "photo-thumb" besides WordPress's own sizes.
add_image_size('photo-thumb', 400, 250, true);
