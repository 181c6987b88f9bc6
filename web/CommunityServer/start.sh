#!/bin/bash
# Starts the community platform site: fastcgi-mono-server4 on 127.0.0.1:9101 behind nginx on
# 127.0.0.1:8081 (http://127.0.0.1:8081/). Builds the platform parts (list below) and copies them
# with their references into bin/ first. Pids, logs and nginx temp files go to .run/ here; stop.sh stops
# both. Without the SQL Server database named in web.config, pages show the platform's data
# provider error page.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$SITE/../.."
RUN="$SITE/.run"
mkdir -p "$RUN" "$SITE/bin"
# The platform parts that build, with their references: core (005), controls (007), member/role/profile
# providers (002), OpenID (021, with the Janrain stand-in), points (022), reporting (025), url mapping (098).
for project in 005_CommunityServer/CommunityServer.Components.csproj \
               007_CommunityServer/CommunityServer.Controls.csproj \
               002_CommunityServerASPNet20MemberRol/CommunityServer.ASPNet20MemberRole.csproj \
               021_CommunityServerOpenId/CommunityServer.OpenId.csproj \
               022_CommunityServerPoints/CommunityServer.Points.csproj \
               025_CommunityServerReporting/CommunityServer.Reporting.csproj \
               098_PelvonorExtendedUrlMapping/Pelvonor.ExtendedUrlMapping.csproj; do
    dotnet build "$ROOT/$project" -v q -nologo -clp:ErrorsOnly
    cp "$ROOT/$(dirname "$project")"/bin/Debug/*.dll "$SITE/bin/"
done
sed -e "s|@SITE@|$SITE|g" -e "s|@RUN@|$RUN|g" "$SITE/nginx.conf" > "$RUN/nginx.conf"
export MONO_IOMAP=all
nohup fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:9101 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
# Wait until the site itself answers (without a database it answers with its error page); nginx
# answers 502 while the fastcgi server is still starting.
for i in $(seq 1 90); do
    code=$(curl -s -o /dev/null -m 60 -w '%{http_code}' http://127.0.0.1:8081/Default.aspx || true)
    if [ "$code" != "000" ] && [ "$code" != "502" ] && [ "$code" != "504" ]; then
        echo "community platform site at http://127.0.0.1:8081/"
        exit 0
    fi
    sleep 1
done
echo "the site did not answer; see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
