#!/usr/bin/env python3
"""Stand-in for the HealthyPlus sign-in service, which is not part of this code: prints a JWT (HS256,
signed with Jwt:Key of src/appsettings.json, valid for an hour) whose ClinicId claim is the argument."""
import base64, hashlib, hmac, json, os, sys, time

settings = os.path.join(os.path.dirname(__file__), "..", "..", "src", "appsettings.json")
key = json.load(open(settings))["Jwt"]["Key"].encode()
part = lambda data: base64.urlsafe_b64encode(json.dumps(data).encode()).rstrip(b"=").decode()
unsigned = part({"alg": "HS256", "typ": "JWT"}) + "." + part({"ClinicId": sys.argv[1], "exp": int(time.time()) + 3600})
print(unsigned + "." + base64.urlsafe_b64encode(hmac.new(key, unsigned.encode(), hashlib.sha256).digest()).rstrip(b"=").decode())
