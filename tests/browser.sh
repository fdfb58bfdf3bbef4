#!/bin/sh
# Stands in for the system browser in the tests: notes each address it is asked to open.
echo "$1" >> "$OPENED_URLS"
