#!/usr/bin/env python3
"""Stand-in for the values Windows itself keeps in its registry and the program reads: writes
HKLM\\HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0 ProcessorNameString (lscpu's Model name)
and the key SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment into Mono's registry
($MONO_REGISTRY_PATH, else Mono's own /etc/mono/registry), before the program starts.
Mono keeps a key as a folder with lowercased names and its values in values.xml."""
import os, subprocess, xml.etree.ElementTree as ET

root = os.path.join(os.environ.get("MONO_REGISTRY_PATH") or "/etc/mono/registry", "LocalMachine")

def key(path, values):
    folder = os.path.join(root, *path.lower().split("\\"))
    os.makedirs(folder, exist_ok=True)
    file = os.path.join(folder, "values.xml")
    tree = ET.parse(file).getroot() if os.path.exists(file) else ET.Element("values")
    for name, text in values.items():
        for old in tree.findall("value"):
            if old.get("name") == name:
                tree.remove(old)
        ET.SubElement(tree, "value", name=name, type="string").text = text
    ET.ElementTree(tree).write(file, encoding="utf-8")

lscpu = subprocess.run(["lscpu"], capture_output=True, text=True, env=dict(os.environ, LC_ALL="C")).stdout
names = [line.split(":", 1)[1].strip() for line in lscpu.splitlines() if line.startswith("Model name:")]
key(r"HARDWARE\DESCRIPTION\System\CentralProcessor\0", {"ProcessorNameString": names[0] if names else "Unknown processor"})
key(r"SYSTEM\CurrentControlSet\Control\Session Manager\Environment", {})
