# Checks each job of the admin site through HTTP; sourced by "bash run.sh test" once the site is up.
base=http://127.0.0.1:8181
db=$tmp/site/App_Data/zadmin.db
sqlite3 "$db" "INSERT INTO Logins VALUES ('admin', 'secret', NULL), ('limited', 'pw', 'pages;extender;Pages;nosuch'), ('ext', 'pw', 'extenders');
INSERT INTO CustomPages (title) VALUES ('About'), ('Contact');
INSERT INTO Extenders (name, enabled) VALUES ('Gallery ext', 1), ('Hidden ext', 0), ('Map ext', 1);
INSERT INTO Articles (title) VALUES ('Latest News'), ('Old news'), ('Recipes');"
passed=0 failed=0

# check NAME CONDITION: counts the condition's outcome against the last response read into $body.
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
has() { grep -qF -- "$1" <<<"$body"; }
count() { grep -oF -- "$1" <<<"$body" | wc -l; }
get() { body=$(curl -s -i -b "$tmp/jar" -c "$tmp/jar" "$base/$1"); }
# post PAGE FIELD=VALUE...: posts back the form of the last page read, with its hidden state fields.
post() {
  local page=$1 field args=()
  shift
  for field in __VIEWSTATE __EVENTVALIDATION; do
    args+=(--data-urlencode "$field=$(grep -o "id=\"$field\" value=\"[^\"]*" <<<"$body" | cut -d'"' -f4)")
  done
  for field; do args+=(--data-urlencode "$field"); done
  body=$(curl -s -i -b "$tmp/jar" -c "$tmp/jar" "${args[@]}" "$base/$page")
}
login() {
  rm -f "$tmp/jar"
  get z_admin/Authorize.aspx
  post z_admin/Authorize.aspx "ctl00\$main\$txtLogin=$1" "ctl00\$main\$txtPassword=$2" 'ctl00$main$btnLogin=Log in'
}
search() { post z_admin/Default.aspx '__EVENTTARGET=ctl00$articlesList' "__EVENTARGUMENT=$1" "ctl00\$articlesList\$text=$2" "ctl00\$articlesList\$list=$3"; }

rm -f "$tmp/jar"
get z_admin/Default.aspx
check "anonymous visit" 'has "PageRequestManager._initialize" && ! has "m=theme" && ! has "Logged in as"'

login limited pw
mv "$db" "$db.installed"
get z_admin/Default.aspx
check "site not installed" 'has "Logged in as" && has "m=theme" && ! has "m=userpage&amp;id="'
mv "$db.installed" "$db"

login admin wrong
check "wrong password" 'has "Wrong login or password."'
get z_admin/Default.aspx
check "wrong password stores nothing" '! has "Logged in as"'
login admin secret
check "login redirects" 'grep -q "^Location: .*/z_admin/Default.aspx" <<<"$body"'
get z_admin/Default.aspx
check "user box" 'has "Logged in as admin"'
get z_admin/Authorize.aspx
check "no navigation on the authorize page" '! has "m=theme" && ! has "Logged in as"'

login limited pw
get z_admin/Default.aspx
check "allowed modules" '[ $(count "id=\"ctl00_mod") = 2 ] && has "m=pages\"" && has "m=extender\"" && ! has "Manage extenders"'
login ext pw
get z_admin/Default.aspx
check "extenders module with its manage link" '[ $(count "id=\"ctl00_mod") = 1 ] && has "Manage extenders"'
login admin secret
get z_admin/Default.aspx
check "no list shows every module" '[ $(count "id=\"ctl00_mod") = 35 ] && has "Manage extenders"'

check "last items of the menus" '[ $(count "class=\"last\"") = 2 ] && has "<li class=\"last\"><a href=\"Default.aspx?m=userpage&amp;id=2\">" && has "<li class=\"last\"><a href=\"Default.aspx?m=extender&amp;id=3\">" && has "<li><a href=\"Default.aspx?m=extender&amp;id=1\">" && ! has "Hidden ext"'

widths=
for m in pages filemanager news; do
  get "z_admin/Default.aspx?m=$m"
  widths+="$(grep -o "<div style='[^']*'>" <<<"$body")|"
done
rm -f "$tmp/jar"
get z_admin/Default.aspx
widths+="$(grep -o "<div style='[^']*'>" <<<"$body")"
check "content width" '[ "$widths" = "<div style='"'width:80%;'"'>|<div style='"'width:80%;'"'>|<div style='"'width:800px;'"'>|" ]'

login admin secret
get z_admin/Default.aspx
search load NEWS ""
check "article search" 'has ">Latest News</option>" && has ">Old news</option>" && ! has "Recipes" && ! grep -q "^Location" <<<"$body"'
search select NEWS 1
check "choosing an article" 'grep -q "^Location: .*Default.aspx?m=articles&id=1" <<<"$body"'
get z_admin/Default.aspx
search load NEWS ""
search select NEWS ""
check "choosing the blank entry" 'has "HTTP/1.1 200" && has ">Old news</option>" && ! grep -q "^Location" <<<"$body"'
search load "" ""
check "empty search" '[ $(count "</option>") = 1 ]'

get KeepSessionAlive.aspx
check "keep-alive" 'has "HTTP/1.1 200"'
get z_admin/Default.aspx
check "session kept alive" 'has "Logged in as admin" && has "\"../KeepSessionAlive.aspx\""'

post z_admin/Default.aspx '__EVENTTARGET=ctl00$btnLogout' __EVENTARGUMENT=
check "logout reloads" 'has "window.location.href = window.location.href;"'
get z_admin/Default.aspx
check "logged out" '! has "Logged in as"'

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
