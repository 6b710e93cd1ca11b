<?php
// Installs (phase "install") or fills (phase "fill") one Debian WordPress site from data.json through WordPress's own API;
// what a former run made is found again by the post meta "_standin" and kept.
[, $dataFile, $host, $phase] = $argv;
$_SERVER['HTTP_HOST'] = $_SERVER['SERVER_NAME'] = $host;
$_SERVER['HTTPS'] = 'on';
$_SERVER['REQUEST_URI'] = '/';
function wp_mail() { return true; } // no mail leaves this machine
if ($phase === 'install') define('WP_INSTALLING', true);
require '/usr/share/wordpress/wp-load.php';
require_once ABSPATH . 'wp-admin/includes/upgrade.php';
require_once ABSPATH . 'wp-admin/includes/image.php';
require_once ABSPATH . 'wp-admin/includes/file.php';
require_once ABSPATH . 'wp-admin/includes/media.php';

$data = json_decode(file_get_contents($dataFile), true);
$site = $data['sites'][$host];

if ($phase === 'install') {
    if (is_blog_installed()) exit(0);
    wp_install($site['title'], 'admin', "admin@$host", true, '', wp_generate_password(24));
    foreach (get_posts(['post_type' => ['post', 'page'], 'post_status' => 'any', 'numberposts' => -1]) as $p)
        wp_delete_post($p->ID, true); // the sample post, page and comment
    wp_update_term(1, 'category', ['name' => 'عام', 'slug' => 'general']);
    update_option('blogdescription', $site['tagline']);
    update_option('upload_path', WP_CONTENT_DIR . "/uploads/$host");
    update_option('upload_url_path', "https://$host/wp-content/uploads/$host");
    update_option('standin_base', time());
    echo "$host: installed\n";
    exit(0);
}

wp_set_current_user(1);
kses_remove_filters();

$cats = [];
foreach ($site['categories'] as [$slug, $name]) {
    $t = term_exists($slug, 'category') ?: wp_insert_term($name, 'category', ['slug' => $slug]);
    $cats[] = (int)$t['term_id'];
}
$authors = [];
foreach ($site['authors'] as [$login, $name]) {
    $authors[] = username_exists($login) ?: wp_insert_user(['user_login' => $login, 'user_pass' => wp_generate_password(24),
        'user_email' => "$login@$host", 'display_name' => $name, 'nickname' => $name, 'first_name' => $name, 'role' => 'author']);
}

// A JPEG drawn with GD: a coloured field with bands and circles, and the post's number.
function standin_image($file, $seed, $label)
{
    $im = imagecreatetruecolor(1200, 800);
    mt_srand($seed);
    $base = [mt_rand(40, 200), mt_rand(40, 200), mt_rand(40, 200)];
    for ($y = 0; $y < 800; $y += 8)
        imagefilledrectangle($im, 0, $y, 1199, $y + 7, imagecolorallocate($im, ...array_map(fn($c) => min(255, $c + $y / 16), $base)));
    for ($i = 0; $i < 6; $i++)
        imagefilledellipse($im, mt_rand(0, 1200), mt_rand(0, 800), $d = mt_rand(80, 400), $d,
            imagecolorallocatealpha($im, mt_rand(0, 255), mt_rand(0, 255), mt_rand(0, 255), 60));
    imagestring($im, 5, 40, 40, $label, imagecolorallocate($im, 255, 255, 255));
    imagejpeg($im, $file, 80);
}

$base = (int)get_option('standin_base', time());
$made = 0;
foreach ($site['posts'] as $i => $post) {
    [$title, $extra] = $post + [1 => ''];
    $found = get_posts(['meta_key' => '_standin', 'meta_value' => (string)$i, 'post_status' => 'any', 'numberposts' => 1]);
    if ($found) $pid = $found[0]->ID;
    else {
        $p = $site['paragraphs'];
        $body = '<p>' . $p[$i % count($p)] . '</p>';
        $body .= match (true) {
            str_starts_with($extra, 'yt:') => '<figure class="wp-block-embed is-type-video is-provider-youtube"><div class="wp-block-embed__wrapper">'
                . '<iframe title="' . esc_attr($title) . '" width="640" height="360" src="https://www.youtube.com/embed/' . substr($extra, 3)
                . '?feature=oembed" frameborder="0" allowfullscreen></iframe></div></figure>',
            $extra === 'img' => '%IMG%',
            $extra === 'src' => '%SRC%',
            $extra === 'link' => '<p>التفاصيل الكاملة على <a href="https://news.example/?p=' . ($i + 1) . '">الموقع</a>.</p>',
            $extra === 'insta' => '<blockquote class="instagram-media"><a href="https://www.instagram.com/p/StandIn' . $i . '/">instagram</a></blockquote>',
            default => '',
        };
        $body .= '<p>' . $p[($i + 3) % count($p)] . '</p>';
        $date = date('Y-m-d H:i:s', $base - ($i * 13 + 2) * 3600);
        $postCats = [$cats[$i % count($cats)]];
        if ($i % 4 === 0) $postCats[] = $cats[($i + 2) % count($cats)];
        $pid = wp_insert_post(['post_title' => $title, 'post_content' => $body, 'post_status' => 'publish',
            'post_author' => $authors[$i % count($authors)], 'post_category' => $postCats, 'post_date' => $date, 'post_date_gmt' => $date,
            'tags_input' => [$site['tags'][$i % count($site['tags'])]], 'meta_input' => ['_standin' => (string)$i]], true);
        if (is_wp_error($pid)) { fwrite(STDERR, $pid->get_error_message() . "\n"); exit(1); }
        $made++;
    }
    if (!has_post_thumbnail($pid)) {
        $tmp = wp_tempnam("post-$i.jpg");
        standin_image($tmp, crc32("$host/$i"), strtoupper(substr($host, 0, 2)) . ' #' . ($i + 1));
        $att = media_handle_sideload(['name' => "post-$i.jpg", 'tmp_name' => $tmp], $pid, $title);
        if (is_wp_error($att)) { fwrite(STDERR, $att->get_error_message() . "\n"); exit(1); }
        set_post_thumbnail($pid, $att);
        $content = get_post_field('post_content', $pid, 'raw');
        if (str_contains($content, '%')) {
            $img = '<figure class="wp-block-image size-large"><img src="' . wp_get_attachment_image_url($att, 'medium_large')
                . '" alt="' . esc_attr($title) . '" class="wp-image-' . $att . '"/></figure>';
            $src = '<p><img src="' . wp_get_attachment_image_url($att, 'full') . '" alt="" width="1200" height="800" /></p>';
            wp_update_post(['ID' => $pid, 'post_content' => str_replace(['%IMG%', '%SRC%'], [$img, $src], $content)]);
        }
    }
    $want = $i === 4 ? 12 : ($i % 3 === 0 ? 1 + $i % 4 : 0); // post 4's fill two pages of the app's 10 comments
    if ($want && !get_comments(['post_id' => $pid, 'count' => true])) {
        $parent = 0;
        for ($k = 0; $k < $want; $k++) {
            [$login, $name] = $data['commenters'][($i + $k) % count($data['commenters'])];
            $cid = wp_insert_comment(['comment_post_ID' => $pid, 'comment_author' => $name, 'comment_author_email' => "$login@example.com",
                'comment_content' => $data['comments'][($i * 2 + $k) % count($data['comments'])], 'comment_approved' => 1,
                'comment_parent' => $k === 2 ? $parent : 0,
                'comment_date' => $d = date('Y-m-d H:i:s', $base - ($i * 13 + 2) * 3600 + ($k + 1) * 1800), 'comment_date_gmt' => $d]);
            if ($k === 0) $parent = $cid;
        }
    }
}
echo "$host: " . count($site['posts']) . " posts ($made new)\n";
