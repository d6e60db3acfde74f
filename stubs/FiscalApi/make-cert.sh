#!/bin/sh
# Stand-in for the LPFR/VSDC fiscal API, used for running and testing the ESIR off the real hosts:
# makes the client certificate that the ESIR's VPFR (VSDC) settings load from data\pfx\.
#
# usage: make-cert.sh OUT_DIR NAME PASSWORD
#   writes OUT_DIR/NAME, a self-signed PKCS#12 (.pfx) that Mono can read.
# The subject values default to the FiscalApi stand-in's seller data; override them with
# CERT_O (company), CERT_OU (shop) and CERT_SERIAL (JID). With CERT_TIN (PIB) set, the TIN is put
# in an extension found through the first Enhanced Key Usage OID, the way getTin
# looks for it (an OID that starts with the EKU's first 7 characters and ends in 6, raw value the
# TIN as text).
#
# VSDCApiClientS.SetVSDCSettings cuts "OU=", "SERIALNUMBER=" and "O=" out of
# X509Certificate2.Subject, each up to the next comma, so none of them may be the last part.
# .NET and Mono print the subject in reverse order ("CN=.., SERIALNUMBER=.., OU=.., O=.., C=RS"),
# so C= comes first here and ends up last there.
set -eu

if [ $# -ne 3 ]; then
    echo "usage: $0 OUT_DIR NAME PASSWORD" >&2
    exit 2
fi
out_dir=$1
name=$2
password=$3
org=${CERT_O:-PRIMER DOO}
unit=${CERT_OU:-Primer prodavnica}
serial=${CERT_SERIAL:-AB12CD34}
tin=${CERT_TIN:-}

mkdir -p "$out_dir"
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
usage=clientAuth
tin_ext=
if [ -n "$tin" ]; then
    usage="2.25.1234.1.1.1.1, clientAuth"
    tin_ext="2.25.1234.6 = DER:$(printf '%s' "$tin" | od -An -tx1 | tr -d ' \n')"
fi

cat > "$work/req.cnf" <<EOF
[req]
distinguished_name = dn
x509_extensions = ext
[dn]
[ext]
basicConstraints = critical, CA:FALSE
keyUsage = critical, digitalSignature, keyEncipherment
extendedKeyUsage = $usage
$tin_ext
EOF

openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -utf8 -config "$work/req.cnf" \
    -subj "/C=RS/O=$org/OU=$unit/serialNumber=$serial/CN=$unit" \
    -keyout "$work/key.pem" -out "$work/cert.pem" 2>/dev/null

# -legacy: Mono cannot read the PKCS#12 encryption that openssl 3 uses by default.
openssl pkcs12 -export -legacy -in "$work/cert.pem" -inkey "$work/key.pem" \
    -name "$unit" -out "$out_dir/$name" -passout "pass:$password"
echo "$out_dir/$name"
