<?php
// Router for `php -S` in place of Apache's "Alias /wp-content /var/lib/wordpress/wp-content" (Debian's layout); the rest as usual.
$path = rawurldecode(parse_url($_SERVER['REQUEST_URI'], PHP_URL_PATH));
$file = '/var/lib/wordpress' . $path;
if (!str_starts_with($path, '/wp-content/') || str_contains($path, '..') || !is_file($file)) return false;
header('Content-Type: ' . mime_content_type($file));
header('Content-Length: ' . filesize($file));
readfile($file);
