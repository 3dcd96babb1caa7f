#!/usr/bin/env python3
"""Makes the stand-in signature card's key and certificates (see install.sh).

Writes into OUT: ca.cer, card.cer/cert.der (the card's qualified certificate), key.pem (its RSA
key) and second.cer (another valid signature certificate whose key is not kept). The card's
certificate passes the client's CertificateChecker: sha256RSA, qcStatements, authorityInfoAccess,
KeyUsage with nonRepudiation, subject with CN and SERIALNUMBER. --expired dates it in the past.
"""
import argparse
import datetime
import os

from cryptography import x509
from cryptography.hazmat.primitives import hashes, serialization
from cryptography.hazmat.primitives.asymmetric import rsa
from cryptography.x509.oid import NameOID

# QCStatements with the statement QcCompliance (0.4.0.1862.1.1)
QC_STATEMENTS = bytes.fromhex("300a3008060604008e460101")


def name(cn, serial=None):
    attributes = [x509.NameAttribute(NameOID.COMMON_NAME, cn), x509.NameAttribute(NameOID.COUNTRY_NAME, "DE")]
    if serial:
        attributes.append(x509.NameAttribute(NameOID.SERIAL_NUMBER, serial))
    return x509.Name(attributes)


def certificate(subject, key, issuer, issuer_key, start, end, signer):
    builder = (x509.CertificateBuilder().subject_name(subject).issuer_name(issuer).public_key(key.public_key())
               .serial_number(x509.random_serial_number()).not_valid_before(start).not_valid_after(end))
    if signer:
        builder = (builder
                   .add_extension(x509.UnrecognizedExtension(x509.ObjectIdentifier("1.3.6.1.5.5.7.1.3"), QC_STATEMENTS), False)
                   .add_extension(x509.AuthorityInformationAccess([x509.AccessDescription(
                       x509.oid.AuthorityInformationAccessOID.CA_ISSUERS,
                       x509.UniformResourceIdentifier("http://ca.example.org/standin-ca.cer"))]), False)
                   .add_extension(x509.KeyUsage(False, True, False, False, False, False, False, False, False), True))
    else:
        builder = builder.add_extension(x509.BasicConstraints(ca=True, path_length=None), True)
    return builder.sign(issuer_key, hashes.SHA256())


def main():
    p = argparse.ArgumentParser()
    p.add_argument("out")
    p.add_argument("--expired", action="store_true")
    a = p.parse_args()
    now = datetime.datetime.now(datetime.timezone.utc)
    der = serialization.Encoding.DER
    ca_key = rsa.generate_private_key(public_exponent=65537, key_size=2048)
    ca = certificate(name("Stand-in QES CA"), ca_key, name("Stand-in QES CA"), ca_key,
                     now - datetime.timedelta(days=3650), now + datetime.timedelta(days=3650), False)
    card_key = rsa.generate_private_key(public_exponent=65537, key_size=2048)
    start, end = ((now - datetime.timedelta(days=800), now - datetime.timedelta(days=35)) if a.expired
                  else (now - datetime.timedelta(days=30), now + datetime.timedelta(days=730)))
    card = certificate(name("Max Mustermann", "CSM012345678"), card_key, ca.subject, ca_key, start, end, True)
    second_key = rsa.generate_private_key(public_exponent=65537, key_size=2048)
    second = certificate(name("Erika Mustermann", "CSM087654321"), second_key, ca.subject, ca_key,
                         now - datetime.timedelta(days=10), now + datetime.timedelta(days=365), True)
    os.makedirs(a.out, exist_ok=True)
    for file, cert in (("ca.cer", ca), ("card.cer", card), ("cert.der", card), ("second.cer", second)):
        with open(os.path.join(a.out, file), "wb") as f:
            f.write(cert.public_bytes(der))
    with open(os.path.join(a.out, "key.pem"), "wb") as f:
        f.write(card_key.private_bytes(serialization.Encoding.PEM, serialization.PrivateFormat.PKCS8,
                                       serialization.NoEncryption()))


if __name__ == "__main__":
    main()
