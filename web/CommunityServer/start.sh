#!/bin/bash
# Starts the community platform site: fastcgi-mono-server4 on 127.0.0.1:9101 behind nginx on
# 127.0.0.1:8081 (http://127.0.0.1:8081/). Builds the platform parts (list below) and copies them
# with their references into bin/ first. web/serve.sh serves it; stop.sh stops
# it. Without the SQL Server database named in web.config, pages show the platform's data
# provider error page.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$SITE/../.."
mkdir -p "$SITE/bin"
# The platform parts that build, with their references: core (005), controls (007), member/role/profile
# providers (002), OpenID (021, with the Janrain stand-in), points (022), reporting (025), url mapping (098),
# blogs (004), roller blogs (026), add-ons (099), forums (009), messages (020), reader (023), wikis (033), media galleries (018), SQL data providers (008), file gallery (012), enterprise search (010 with 011), search barrel (006), guest books (050), web services (031, 032), mail gateway (016, stubs/MailGateway), mail room (017), spam rules (027),
# control panel (030: holds CommunityServer.Global, the site's Global.asax class).
for project in 005_CommunityServer/CommunityServer.Components.csproj \
               007_CommunityServer/CommunityServer.Controls.csproj \
               002_CommunityServerASPNet20MemberRol/CommunityServer.ASPNet20MemberRole.csproj \
               021_CommunityServerOpenId/CommunityServer.OpenId.csproj \
               022_CommunityServerPoints/CommunityServer.Points.csproj \
               025_CommunityServerReporting/CommunityServer.Reporting.csproj \
               098_PelvonorExtendedUrlMapping/Pelvonor.ExtendedUrlMapping.csproj \
               004_CommunityServerBlogs/CommunityServer.Blogs.csproj \
               013_CommunityServerGalleries/CommunityServer.Galleries.csproj \
               026_CommunityServerRollerBlogs/CommunityServer.RollerBlogs.csproj \
               099_QuariFenCommunityServerStuff/QuariFen.CommunityServerStuff.csproj \
               009_CommunityServerDiscussions/CommunityServer.Discussions.csproj \
               020_CommunityServerMessages/CommunityServer.Messages.csproj \
               023_CommunityServerReader/CommunityServer.Reader.csproj \
               033_CommunityServerWikis/CommunityServer.Wikis.csproj \
               018_CommunityServerMediaGalleries/CommunityServer.MediaGalleries.csproj \
               008_CommunityServerData/CommunityServer.Data.csproj \
               012_CommunityServerFiles/CommunityServer.Files.csproj \
               010_CommunityServerEnterpriseSearch/CommunityServer.Enterprise.Search.csproj \
               006_CommunityServerComponentsSearchB/CommunityServer.Components.SearchBarrel.csproj \
               050_CommunityServerGuestBooks/CommunityServer.GuestBooks.csproj \
               031_CommunityServerWebServicesCommon/CommunityServer.WebServices.Common.csproj \
               032_CommunityServerWebServicesServic/CommunityServer.WebServices.Services.csproj \
               016_CommunityServerMailGatewayMailRo/CommunityServer.MailGateway.MailRoom.csproj \
               stubs/MailGateway/Valbeto.MailGateway.csproj \
               017_CommunityServer/CommunityServer.MailRoom.Components.csproj \
               027_CommunityServerSpam/CommunityServer.Spam.csproj \
               030_CommunityServerControlPanel/CommunityServer.ControlPanel.csproj; do
    dotnet build "$ROOT/$project" -v q -nologo -clp:ErrorsOnly
    cp "$ROOT/$(dirname "$project")"/bin/Debug/*.dll "$SITE/bin/"
done
exec "$SITE/../serve.sh" "$SITE" 9101 "http://127.0.0.1:8081/Default.aspx"
